/*
 * Holds the pending load requests of one category for Loader. Requests wait in a FIFO queue. A url
 * that is already queued or downloading collects its later requests in RestLoadInfo, so they can
 * share its result. CurrentWWWUrl marks the download in flight, and Contains and Clear both take
 * it into account.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNo
{
	public class LoadInfoQueue
	{
		private Queue<LoadInfo> mQueue = new Queue<LoadInfo>();
		/// <summary>
		/// Extra requests keyed by url, each for a url that was already queued or in flight when it
		/// arrived; Loader's InvokeAll calls them back with that url's result and then removes the
		/// entry.
		/// </summary>
		public Dictionary<string, List<LoadInfo>> RestLoadInfo = new Dictionary<string, List<LoadInfo>>();
		public string CurrentWWWUrl {
			get;
			set;
		}
		public bool IsLoadDone {
			get;
			set;
		}
		public bool IsCancelled {
			get;
			set;
		}
		public bool IsInMiddleWWW {
			get {
				return CurrentWWWUrl != null;
			}
		}

		public LoadInfoQueue() {
			IsLoadDone = true;
			IsCancelled = false;
		}
		
		public void Enqueue(LoadInfo info) {
			mQueue.Enqueue(info);
		}

		public LoadInfo Dequeue() {
			return mQueue.Dequeue();
		}
		
		public LoadInfo Peek() {
			return mQueue.Peek();
		}
		
		/// <summary>
		/// Keeps only queued requests with ClearStillCallback set, in their order. A download in
		/// flight is not stopped here; it is only flagged through IsCancelled, and RoutineUpdate
		/// decides what to do with its result. RestLoadInfo is left untouched.
		/// </summary>
		public void Clear() {
			if (IsInMiddleWWW) {
				IsCancelled = true;
			}
			
			List<LoadInfo> leftInfos = new List<LoadInfo>();
			while (mQueue.Count > 0) {
				LoadInfo info = mQueue.Dequeue();
				if (info.ClearStillCallback) {
					leftInfos.Add(info);
				}
			}
			
			mQueue.Clear();
			
			// The kept requests are re-enqueued in their original order.
			for (int i = 0; i < leftInfos.Count; i++) {
				mQueue.Enqueue(leftInfos[i]);
			}
			
			leftInfos.Clear();
			leftInfos = null;
		}
	
		public int Count() {
			return mQueue.Count;
		}
		
		//if CurrentWWWUrl or load Queue contains Url
		public bool Contains(string url) {
			if (url == null) {
				return false;
			}
			
			if (url == CurrentWWWUrl) {
				return true;
			}
			
			foreach (LoadInfo info in mQueue) {
				if (info.Url == url) {
					return true;
				}
			}
			
			return false;
		}

		public void ClearNotCallback() {
		}
	}
}
