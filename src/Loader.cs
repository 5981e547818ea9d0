/*
 * Loads urls as text, bytes, textures, asset bundles or a bundle's main asset and hands each
 * result to the request's callback. Load first points a request at a local cached copy, or at the
 * queue that already holds its url. It then either starts the request at once or enqueues it on a
 * per-category LoadInfoQueue, and each such queue is drained by its own endless RoutineUpdate
 * coroutine. Requests for a url that is already pending are merged and called back together.
 * Results of tagged requests are kept in mManageDict and returned synchronously by later loads.
 * Init must run before Load.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNo
{
	/*
	 * Loader : url load manager
	 * exector of Load
	 * manage cache of WWW Objects
	 */
	public class Loader : MonoBehaviour
	{
		/// <summary>
		/// One cached result, stored under its url. A later request is served from it only when its
		/// type matches, and entries with dontDestroy survive the Clear calls unless
		/// isCleanDontDestroy is passed.
		/// </summary>
		private struct ManageInfo
		{
			public string manageTag;
			public object data;
			public WWWEnum type;
			public bool dontDestroy;
		}

		private static Loader the_instance;
		/// <summary>
		/// Created on first use: the Engine is initialised if it is not already, and the Loader is
		/// then added as a component to the engine's GameObject.
		/// </summary>
		public static Loader Instance {
			get {
				if (null == the_instance) {
					if (!Engine.Instance.IsInitialed) {
						Engine.Instance.Init();
					}
						
					the_instance = Engine.Instance.GetGameObject().AddComponent<Loader> ();		
				}
				return the_instance;
			}
		}
		
		/* tag to ManageInfo */
		private Dictionary<string, ManageInfo> mManageDict = new Dictionary<string, ManageInfo>();
		/* category to queue */
		private Dictionary<int, LoadInfoQueue> mLoadQueues = new Dictionary<int, LoadInfoQueue>();

		private string mSavePath;
		public string SavePath { get { return mSavePath; } }
		
		private bool mIsWebGL;
		
		/* inital Loader with a path */
		private bool mInitialed;
		/// <summary>
		/// A second call logs, returns false and changes nothing. A trailing slash is added so
		/// UrlToCachePath can append directly, e.g. "cache" becomes "cache/".
		/// </summary>
		public bool Init(string savePath, bool isWebGL = false) {
			if (mInitialed) {
				Debug.LogError ("!!! Loader Init can Only be called once");
				return false;
			}
			
			mSavePath = savePath.EndsWith("/") ? savePath : savePath + "/";
			mIsWebGL = isWebGL;
			
			mInitialed = true;
			return true;
		}

		#region private
		/// <summary>
		/// An empty or null url counts as handled without touching theCategory, so Load keeps the
		/// request's own category. Otherwise this is true only when the category's queue holds the
		/// url, either in flight or waiting.
		/// </summary>
		private bool IsUrlHandled(string url, int category, ref int theCategory) {
			if (string.IsNullOrEmpty (url)) {
				// empty url
				return true;
			}
			if (mLoadQueues.ContainsKey(category)) {
				LoadInfoQueue queue = mLoadQueues[category];
				if (queue.Contains(url)) {
					theCategory = category;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A cached result of the same type is delivered synchronously; a cached result of another
		/// type means no callback at all. Immediate requests are never merged with queued ones.
		/// </summary>
		private void ProcessImmediateWWW(LoadInfo info) {
			ManageInfo theManageInfo;
			if (mManageDict.TryGetValue(info.Url, out theManageInfo)) {
				if (theManageInfo.type == info.Type) {
					InvokeCallback(info.Callback, theManageInfo.data, info.Param);
				}
			} else {
				StartCoroutine(DoProcessImmediateWWW(info));
			}
		}
		
		/// <summary>
		/// Does the same steps as one pass of RoutineUpdate, but for a single request and with no
		/// merging, cancellation or CurrentWWWUrl.
		/// </summary>
		private IEnumerator DoProcessImmediateWWW(LoadInfo info) {
			string url = info.Url;
			bool needWWW = true;
			object result = null;
			byte[] theBytes = null;//save when IsSaveFile or NeedDecode is true
			if (mIsWebGL && url.IndexOf ("http", System.StringComparison.Ordinal) != 0) {
				byte[] rawBytes = null;
				try {
					rawBytes = File.ReadAllBytes (url);
				} catch (System.Exception e) {
					// a missing or unreadable file fails like a download
					Debug.LogErrorFormat("!!! read error {0} url: {1}", e.Message, url);
					InvokeCallback(info.Callback, null, info.Param);
					yield break;
				}
				SetupPrimitiveData (info, rawBytes, ref result, ref theBytes);
				needWWW = false;
			}
			
			if (needWWW) {
				WWW www = null;
				if (info.Form != null) {
					www = new WWW(url, info.Form);
				} else {
					www = new WWW(url);
				}
				
				yield return www;
				// Failures reach the callback as null and return before ProcessManagerTag, so a
				// failed load is never cached.
				if (!string.IsNullOrEmpty(www.error) || Is3GLoadFail(www)) {
					Debug.LogErrorFormat("!!! WWW error {0} url: {1}", www.error, info.Url);
					www.Dispose();
					www = null;
					//failed, invoke callback with null.
					InvokeCallback(info.Callback, null, info.Param);
					yield break;
				}
				
				SetupPrimitiveData (info, www, ref result, ref theBytes);
				//release WWW resource
				www.Dispose();
				www = null;
			}
			
			if (info.IsSaveFile) {
				SaveFile(url, theBytes);
			}
			if (!info.NeedDecode) {
				// not to decode
				InvokeCallback(info.Callback, result, info.Param);
			} else if (info.Type == WWWEnum.TEXT) {
				// can't decode
				InvokeCallback(info.Callback, result, info.Param);
			} else if (info.Type == WWWEnum.BYTES) {
				// Decrypted in place; the same array is the result.
				DecryptDataNoAlloc(theBytes);
				result = theBytes;
				InvokeCallback(info.Callback, result, info.Param);
			} else if (info.Type == WWWEnum.ASSETBUNDLE
					   || info.Type == WWWEnum.MAIN_ASSET
					   || info.Type == WWWEnum.TEXTURE) {
				// An ASSETBUNDLE result is handed over still loaded, and the callback owns it. For
				// MAIN_ASSET and TEXTURE the first loaded asset is the result, and the bundle is
				// unloaded with false after the callback so that asset stays alive.
				DecryptDataNoAlloc(theBytes);
				AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(theBytes);
				yield return createRequest;
				AssetBundle bundle = createRequest.assetBundle;
				
				if (info.Type == WWWEnum.ASSETBUNDLE) {
					result = bundle;
					InvokeCallback(info.Callback, result, info.Param);
				} else {
					if (bundle != null) {
						AssetBundleRequest assetRequest = bundle.LoadAllAssetsAsync();
						yield return assetRequest;
						Object[] allAssets = assetRequest.allAssets;
						if (allAssets != null && allAssets.Length > 0) {
							result = allAssets[0];
						} else {
							Debug.LogErrorFormat("assetBundle {0} has NO asset", info.Url);
						}
					}
					
					InvokeCallback(info.Callback, result, info.Param);
					
					if (bundle != null) {
						bundle.Unload(false);
					}
				}
			}
			
			ProcessManagerTag(info, result);
		}

		/// <summary>
		/// theBytes is captured only when it is needed later, for saving, decrypting or a BYTES
		/// result. With NeedDecode, result stays null here for every type except TEXT and is set
		/// after decryption.
		/// </summary>
		private void SetupPrimitiveData(LoadInfo info, WWW www, ref object result, ref byte[] theBytes) {
			if (info.IsSaveFile || info.NeedDecode || info.Type == WWWEnum.BYTES) {
				theBytes = www.bytes;
			}

			if (info.Type == WWWEnum.TEXT) {
				result = www.text;
			} else if (info.Type == WWWEnum.BYTES) {
				if (!info.NeedDecode) {
					result = theBytes;
				}
			} else if (info.Type == WWWEnum.TEXTURE) {
				if (!info.NeedDecode) {
					result = www.texture;
				}
			} else if (info.Type == WWWEnum.ASSETBUNDLE) {
				if (!info.NeedDecode) {
					result = www.assetBundle;
				}
			} else if (info.Type == WWWEnum.MAIN_ASSET) {
				if (!info.NeedDecode) {
					// mainAsset is read before Unload(false); that call frees the bundle but keeps
					// the asset already loaded.
					AssetBundle bundle = www.assetBundle;
					result = (bundle != null) ? bundle.mainAsset : null;
					if (bundle != null) {
						bundle.Unload(false);
					}
				}
			}
		}

		/// <summary>
		/// Same as the WWW overload, but for bytes read from disk: TEXT is decoded as UTF-8, and
		/// TEXTURE gives no result here.
		/// </summary>
		private void SetupPrimitiveData(LoadInfo info, byte[] bytes, ref object result, ref byte[] theBytes) {
			if (info.IsSaveFile || info.NeedDecode || info.Type == WWWEnum.BYTES) {
				theBytes = bytes;
			}

			if (info.Type == WWWEnum.TEXT) {
				result = System.Text.Encoding.UTF8.GetString(bytes);
			} else if (info.Type == WWWEnum.BYTES) {
				if (!info.NeedDecode) {
					result = bytes;
				}
			} else if (info.Type == WWWEnum.TEXTURE) {
				Debug.LogError("!!! Loader Unspoort load not encrypt local file TEXTURE: " + info.Url);
			} else if (info.Type == WWWEnum.ASSETBUNDLE) {
				if (!info.NeedDecode) {
					result = AssetBundle.LoadFromMemory(bytes);
				}
			} else if (info.Type == WWWEnum.MAIN_ASSET) {
				if (!info.NeedDecode) {
					AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
					result = (bundle != null) ? bundle.mainAsset : null;
					if (bundle != null) {
						bundle.Unload(false);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns cached data synchronously, without calling the callback, when a same-type entry
		/// exists. Otherwise it returns null and the result arrives through the callback. Each
		/// category c has a partner queue -(c + 1), e.g. 0 and -1 or 2 and -3, so callers pass c
		/// &gt;= 0.
		/// </summary>
		public object Load(LoadInfo info) {
			if (!mInitialed) {
				Debug.LogError ("!!! Loader Init is Not be called");
				return null;
			}
			
			if (info.Category < 0) {
				Debug.LogError ("!!! Category must >= 0");
				return null;
			}
			
			//if Local file exists, transfor www://url to file://url
			//try to process url from rest_category firstly
			if (!info.ForceLoadOriginURL) {
				int theCategory = info.Category;
				// The request joins whichever of the two queues already holds its url, so
				// identical urls are merged.
				bool cateResult = IsUrlHandled(info.Url, info.Category, ref theCategory) 
					|| IsUrlHandled(info.Url, -(info.Category +1), ref theCategory);
				ProcessLocalExist(info, cateResult, theCategory);
			}

			//skip Queue if DownloadNow is TRUE
			if (info.DownloadNow) {
				ProcessImmediateWWW(info);	
				return null;
			}
			
			int category = info.Category;
			// The queue and its coroutine are created on first use of a category.
			if (!mLoadQueues.ContainsKey(category) && !SpawnCoroutine(category)) {
				return null;
			}
			
			ManageInfo theManageInfo;
			// By now ProcessLocalExist may have rewritten a cached http url to its local form,
			// which is the key ProcessManagerTag stores for saved files.
			if (mManageDict.TryGetValue(info.Url, out theManageInfo) && theManageInfo.type == info.Type) {
				return theManageInfo.data;
			}
			
			LoadInfoQueue queue = mLoadQueues[category];
			string url = info.Url;
			// The url is already waiting or downloading, so this request waits for that result
			// instead of loading again.
			if (queue.Contains(url)) {
				//if restQueue contains url
				List<LoadInfo> listInfo = null;
				if (queue.RestLoadInfo.TryGetValue(url, out listInfo)) {
					listInfo.Add(info);
				} else {
					listInfo = new List<LoadInfo>();
					listInfo.Add(info);
					queue.RestLoadInfo.Add(url, listInfo);
				}
			} else {
				queue.Enqueue(info);
			}
			
			return null;
		}

		/// <summary>
		/// Clears the category together with its partner -(category + 1).
		/// </summary>
		public void ClearQueue(int category) {
			LoadInfoQueue theQueue = null;
			if (mLoadQueues.TryGetValue(category, out theQueue)) {
				theQueue.Clear ();
				ClearRestLoadInfo(theQueue.RestLoadInfo);
			}
			int partnerCategory = -(category + 1);
			if (mLoadQueues.TryGetValue(partnerCategory, out theQueue)) {
				theQueue.Clear ();
				ClearRestLoadInfo(theQueue.RestLoadInfo);
			}
		}

		/// <summary>
		/// Keeps only the merged requests with ClearStillCallback. A list may end up empty but
		/// stays in the dictionary; RoutineUpdate's cancel branch treats Count == 0 as nothing
		/// waiting.
		/// </summary>
		private void ClearRestLoadInfo(Dictionary<string, List<LoadInfo>> dicts) {
			List<LoadInfo> removeList;
			foreach (List<LoadInfo> list in dicts.Values) {
				removeList = new List<LoadInfo>();
				for (int i = 0; i < list.Count; i++) {
					if (!list[i].ClearStillCallback) {
						removeList.Add(list[i]);
					}
				}
				for (int j = 0; j < removeList.Count; j++) {
					list.Remove(removeList[j]);
				}
			}
		}
		
		public void ClearAllQueues() {
			foreach (LoadInfoQueue queue in mLoadQueues.Values) {
				queue.Clear();
				ClearRestLoadInfo(queue.RestLoadInfo);
			}
		}
		
		/// <summary>
		/// Keys are collected first because removing from a Dictionary inside its foreach would
		/// throw.
		/// </summary>
		public void ClearManagedByTag(string tag, bool isCleanDontDestroy) {
			List<string> urls = new List<string>();
			ManageInfo info;
			foreach (KeyValuePair<string, ManageInfo> kv in mManageDict) {
				info = kv.Value;
				if (isCleanDontDestroy) {
					if (info.manageTag == tag) {
						urls.Add(kv.Key);
					}
				} else {
					if (info.manageTag == tag && !info.dontDestroy) {
						urls.Add(kv.Key);
					}
				}
			}
			for (int i = 0; i < urls.Count; ++i) {
				mManageDict.Remove(urls[i]);
			}
		}

		public void ClearAllManaged(bool isCleanDontDestroy) {
			if (isCleanDontDestroy) {
				mManageDict.Clear();
			} else {
				List<string> urls = new List<string>();
				ManageInfo info;
				foreach (KeyValuePair<string, ManageInfo> kv in mManageDict) {
					info = kv.Value;
					if (!info.dontDestroy) {
						urls.Add(kv.Key);
					}
				}
				for (int i = 0; i < urls.Count; ++i)
				{
					mManageDict.Remove(urls[i]);
				}
			}
		}
		
		/// <summary>
		/// One instance per category, started by SpawnCoroutine, and it never ends. It waits a
		/// frame while the queue is empty and finishes each request, including its yields, before
		/// dequeuing the next, so loads in one category run one after another.
		/// </summary>
		private IEnumerator RoutineUpdate(int category) {
			LoadInfoQueue theQueue;
			if (!mLoadQueues.TryGetValue(category, out theQueue)) {
				Debug.LogError("!!! RoutineUpdate Error category = " + category);
				yield break;
			}
			
			while (true) {
				if (theQueue.Count() <= 0) {
					yield return null;
					continue;
				}
				LoadInfo info = theQueue.Dequeue();
				string url = info.Url;
				ManageInfo theManageInfo;
				// A request that was queued before an identical url finished is served from the
				// cache, with the requests merged with it. It gets no callback when the cached
				// entry has a different type.
				if (mManageDict.TryGetValue(url, out theManageInfo)) {
					if (theManageInfo.type == info.Type) {
						InvokeAll(theQueue, info, theManageInfo.data);
					}
					continue;
				}
				
				bool needWWW = true;
				object result = null;
				byte[] theBytes = null;//maybe save when IsSaveFile or NeedDecode is true
				if (mIsWebGL && url.IndexOf ("http", System.StringComparison.Ordinal) != 0) {
					byte[] rawBytes = null;
					try {
						rawBytes = File.ReadAllBytes (url);
					} catch (System.Exception e) {
						// a missing or unreadable file fails like a download, so the queue goes on
						Debug.LogErrorFormat("!!! read error {0} url: {1}", e.Message, url);
						InvokeAll(theQueue, info, null);
						continue;
					}
					SetupPrimitiveData (info, rawBytes, ref result, ref theBytes);
					needWWW = false;
				}

				if (needWWW) {
					// Set before the download so that Clear flags this request and Contains merges
					// later requests for the same url.
					theQueue.IsCancelled = false;
					theQueue.CurrentWWWUrl = url;

					WWW www = null;
					if (info.Form != null) {
						www = new WWW(url, info.Form);
					} else {
						www = new WWW(url);
					}
					
					yield return www;
					
					theQueue.CurrentWWWUrl = null;
					// Clear() on this queue set IsCancelled while this request was in flight. The
					// result is dropped unless the request asked to be called back anyway, or a
					// request merged with it is still waiting: the first of those takes its place.
					if (theQueue.IsCancelled && !info.ClearStillCallback) {
						List<LoadInfo> restInfos;
						if (!theQueue.RestLoadInfo.TryGetValue(url, out restInfos) || restInfos.Count == 0) {
							www.Dispose();
							www = null;
							continue;
						}
						info = restInfos[0];
						restInfos.RemoveAt(0);
					}
					
					if (!string.IsNullOrEmpty(www.error) || Is3GLoadFail(www)) {
						Debug.LogErrorFormat("!!! WWW error {0} url: {1}", www.error, info.Url);
						www.Dispose();
						www = null;
						InvokeAll(theQueue, info, null);
						continue;
					}

					SetupPrimitiveData (info, www, ref result, ref theBytes);
					//release WWW resource
					www.Dispose();
					www = null;
				}

				if (info.IsSaveFile) {
					SaveFile(url, theBytes);
				}
				if (!info.NeedDecode) {
					// not to decode
					InvokeAll(theQueue, info, result);
				} else if (info.Type == WWWEnum.TEXT) {
					// can't decode
					InvokeAll(theQueue, info, result);
				} else if (info.Type == WWWEnum.BYTES) {
					DecryptDataNoAlloc(theBytes);
					result = theBytes;
					InvokeAll(theQueue, info, result);
				} else if (info.Type == WWWEnum.ASSETBUNDLE
						|| info.Type == WWWEnum.MAIN_ASSET
						|| info.Type == WWWEnum.TEXTURE) {
					DecryptDataNoAlloc(theBytes);
					AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(theBytes);
					yield return createRequest;
					AssetBundle bundle = createRequest.assetBundle;

					if (info.Type == WWWEnum.ASSETBUNDLE) {
						result = bundle;
						InvokeAll(theQueue, info, result);
					} else {
						if (bundle != null) {
							AssetBundleRequest assetRequest = bundle.LoadAllAssetsAsync();
							yield return assetRequest;
							Object[] allAssets = assetRequest.allAssets;
							if (allAssets != null && allAssets.Length > 0) {
								result = allAssets[0];
							} else {
								Debug.LogErrorFormat("assetBundle {0} has NO asset", info.Url);
							}
						}

						InvokeAll(theQueue, info, result);

						if (bundle != null) {
							bundle.Unload(false);
						}
					}
				}
				
				ProcessManagerTag(info, result);
			}
		}
		
		private void ProcessManagerTag (LoadInfo info, object result) {
			/* Stuff in Manager */
			if (!string.IsNullOrEmpty(info.ManageTag) && result != null) {
				ManageInfo manageInfo = default(ManageInfo);
				manageInfo.manageTag = info.ManageTag;
				manageInfo.data = result;
				manageInfo.type = info.Type;
				manageInfo.dontDestroy = info.DontDestroy;
				string url = info.Url;
				if (info.IsSaveFile && url.IndexOf("http", System.StringComparison.Ordinal) == 0) {
					url = mIsWebGL ? UrlToCachePath(url) : "file://" + UrlToCachePath(url);
				}
				mManageDict[url] = manageInfo;
			}
		}
		
		/// <summary>
		/// Calls the request's callback and then every merged request for its url with the same
		/// result, and removes the merged list.
		/// </summary>
		private void InvokeAll(LoadInfoQueue queue, LoadInfo info, object result) {
			InvokeCallback(info.Callback, result, info.Param);
			string url = info.Url;
			List<LoadInfo> restList = null;
			if (queue.RestLoadInfo.TryGetValue(url, out restList)) {
				foreach (LoadInfo restInfo in restList) {
					InvokeCallback(restInfo.Callback, result, restInfo.Param);
				}
				restList.Clear();
				queue.RestLoadInfo.Remove(url);
			}
		}
		
		/// <summary>
		/// The queue is registered before StartCoroutine because the coroutine runs up to its first
		/// yield at once and looks the queue up. On an exception Load returns null.
		/// </summary>
		private bool SpawnCoroutine(int category) {
			try {
				LoadInfoQueue queue = new LoadInfoQueue();
				mLoadQueues[category] = queue;
				StartCoroutine(RoutineUpdate(category));
				return true;
			} catch (System.Exception) {
			}
			return false;
		}

		/// <summary>
		/// A callback is skipped when its target is a destroyed object or its param is a destroyed
		/// UnityEngine.Object.
		/// </summary>
		private void InvokeCallback(LoadCallback callback, object obj, object param) {
			if (callback != null && ShouldCallbackBeCalled(callback) 
				&& ShouldParamNotBeDestroyed(param)) {
				callback(obj, param);
			}
		}

		/// <summary>
		/// A request already handled by a queue just takes that queue's category. For an uncached
		/// http url, IsChangeCategory moves it to the partner queue, e.g. 0 becomes -1. A cached
		/// http url is loaded from the file and not saved again.
		/// </summary>
		private void ProcessLocalExist(LoadInfo info, bool isHandled, int containCategory) {	
			//can be processed by category rest_category
			if (isHandled) {
				info.Category = containCategory;
				return;
			} 
				
			string url = info.Url;
			//handle local cache
			if (url.IndexOf("http", System.StringComparison.Ordinal) == 0) {//network
				string file = UrlToCachePath(url);
				if (File.Exists(file)) {
					info.Url = mIsWebGL ? file : "file://" + file;
					info.IsSaveFile = false;
					return;
				} 

				if (info.IsChangeCategory) {
					info.Category = -(info.Category + 1);
				}
			} 
		}
		
		//valiabe only if IsSaveFile is true
		public string GetLocalPathFromUrl(string url) {
			string path = UrlToCachePath(url);
			if (File.Exists(path)) {
				return path;
			}
			return "";
		}
		
		/// <summary>
		/// For an http url, the first '/' found at or after index 8 follows the host, so a url with
		/// path "res/a.ab" maps to SavePath + "res/a.ab". Other urls, and urls too short for that
		/// search, map to SavePath plus their hash code.
		/// </summary>
		private string UrlToCachePath (string url) {
			if (url.IndexOf("http", System.StringComparison.Ordinal) != 0) {
				return mSavePath + url.GetHashCode();
			}
			
			try {
				int index = url.IndexOf('/', 8) + 1;
				return mSavePath + url.Substring(index);
			} catch {
			}
			return mSavePath + url.GetHashCode();
		}
		
		/// <summary>
		/// Only on a carrier data network: a body containing "&lt;html&gt;" before "&lt;/html&gt;"
		/// counts as a failed load even without a WWW error.
		/// </summary>
		private bool Is3GLoadFail(WWW www) {
			bool isLoadFail = false;
			if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
				if (www.text != null && www.text.Contains("<html>") 
					&& www.text.Contains("</html>") 
					&& www.text.IndexOf("<html>") < www.text.IndexOf("</html>")) {
					isLoadFail = true;
				}
			}
			return isLoadFail;
		}
		
		/// <summary>
		/// Creates the folder up to the last '/' of the cache path first. On WebGL it then calls
		/// the page's SyncFiles function.
		/// </summary>
		private void SaveFile (string url, byte[] bytes) {
			string path = UrlToCachePath(url);	
			string folder = path.Substring(0, path.LastIndexOf('/'));
			if (!Directory.Exists(folder)) {
				Directory.CreateDirectory(folder);
			}
			
			File.WriteAllBytes(path, bytes);
			if (mIsWebGL) {
				Application.ExternalCall("SyncFiles");
			}
		}

		/// <summary>
		/// Equals(null) is true for a destroyed UnityEngine.Object, so instance callbacks on
		/// destroyed components are dropped.
		/// </summary>
		private bool ShouldCallbackBeCalled(LoadCallback callback) {
			//1.is an static method
			//2.is an instance method and target is not destroyed
			if (callback.Method.IsStatic || (callback.Target != null && !callback.Target.Equals(null)))
			{
				return true;
			}
			return false;
		}

		private bool ShouldParamNotBeDestroyed(object param) {
			if (param is Object) {
				Object paramObj = param as Object;
				if (paramObj == null || (paramObj != null && paramObj.Equals(null)))
				{
					return false;
				}
				return true;
			}
			return true;
		}
		#region  AssetBundle Decrypt
		
		private static byte[] DecryptData(byte[] input)
		{
			int key = 0;
			byte[] result = new byte[input.Length];
			for (int i = input.Length - 1; i >= 0; i--) {
				key = (i >> 9) + 1;
				result[i] = (byte)(input[i] - key);
			}

			return result;
		}
		
		/// <summary>
		/// Subtracts (i &gt;&gt; 9) + 1 from each byte in place, wrapping modulo 256: indexes 0 to
		/// 511 drop by 1 and 512 to 1023 by 2, e.g. 0x00 at index 600 becomes 0xFE.
		/// </summary>
		private static void DecryptDataNoAlloc(byte[] input) {
			int key = 0;
			for (int i = input.Length - 1; i >= 0; i--) {
				key = (i >> 9) + 1;
				input[i] = (byte)(input[i] - key);
			}
		}
		
		#endregion
	}
}
