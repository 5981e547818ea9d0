// Stand-in for the Unity engine: WWW downloads http(s) urls with HttpClient and reads file:// urls.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			mFields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW : System.IDisposable
	{
		private static HttpClient the_client = new HttpClient();

		private Task mTask;
		private byte[] mBytes;
		private string mError;

		public WWW(string url) : this(url, null) {
		}

		public WWW(string url, WWWForm form) {
			mTask = Task.Run(async () => {
				try {
					if (url.StartsWith("file://")) {
						mBytes = File.ReadAllBytes(url.Substring("file://".Length));
						return;
					}
					HttpResponseMessage reply = (form == null) ? await the_client.GetAsync(url)
						: await the_client.PostAsync(url, new FormUrlEncodedContent(form.mFields));
					if (!reply.IsSuccessStatusCode) {
						mError = (int)reply.StatusCode + " " + reply.ReasonPhrase;
						return;
					}
					mBytes = await reply.Content.ReadAsByteArrayAsync();
				} catch (System.Exception e) {
					mError = e.Message;
				}
			});
		}

		public bool isDone { get { return mTask.IsCompleted; } }
		public string error { get { return mError; } }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return mBytes == null ? null : System.Text.Encoding.UTF8.GetString(mBytes); } }
		/* no image decoding in the stand-in */
		public Texture2D texture { get { return mBytes == null ? null : new Texture2D(); } }
		public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(mBytes); } }

		/// <summary>
		/// Only drops the bytes in this stub and lets the running task finish, whereas Unity's
		/// Dispose aborts a download that is still in progress.
		/// </summary>
		public void Dispose() {
			mBytes = null;
		}
	}
}
