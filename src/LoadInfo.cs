using UnityEngine;

namespace ZalvaNo
{
	public delegate void LoadCallback(object obj, object param);

	/* what the result of a load is made into */
	public enum WWWEnum
	{
		TEXT,
		BYTES,
		TEXTURE,
		ASSETBUNDLE,
		MAIN_ASSET
	}

	/*
	 * LoadInfo : one request to Loader
	 * a class, so Loader can rewrite Url, Category and IsSaveFile on the caller's object
	 */
	public class LoadInfo
	{
		public string Url {
			get;
			set;
		}
		public int Category {
			get;
			set;
		}
		public WWWEnum Type {
			get;
			set;
		}
		public LoadCallback Callback {
			get;
			set;
		}
		public object Param {
			get;
			set;
		}
		/* posted when set */
		public WWWForm Form {
			get;
			set;
		}
		public bool IsSaveFile {
			get;
			set;
		}
		public bool NeedDecode {
			get;
			set;
		}
		public bool ForceLoadOriginURL {
			get;
			set;
		}
		public bool DownloadNow {
			get;
			set;
		}
		public bool ClearStillCallback {
			get;
			set;
		}
		public string ManageTag {
			get;
			set;
		}
		public bool DontDestroy {
			get;
			set;
		}
		public bool IsChangeCategory {
			get;
			set;
		}
	}
}
