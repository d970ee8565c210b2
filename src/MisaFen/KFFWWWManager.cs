/*
 * Queues web requests and runs them through a singleton, keeping at most 20 running at once. Each
 * public factory records the request kind and its arguments in a WWWInfo and registers it, and
 * StartWWW builds and sends the UnityWebRequest only when a slot is free. Update runs every frame:
 * it starts waiting entries, drops finished or failed ones from both lists, and re-registers
 * non-asset-bundle requests whose downloaded byte count has not changed for WWW_TIMEOUT seconds.
 * Callers wait with WaitForWWWCoroutine and read results through WWWInfo properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

namespace MisaFen {
public class KFFWWWManager : LORNETIASingleton<KFFWWWManager>
{
	/// <summary>
	/// A request that downloads no new bytes for this long is treated as stalled; asset-bundle
	/// loads are exempt from this check.
	/// </summary>
	public const float WWW_TIMEOUT = 15.0f; // 15 seconds
	/// <summary>
	/// Cap on activeWWWList; further registrations stay in wwwList with started false until Update
	/// finds room.
	/// </summary>
	public const int MAX_ACTIVE_WWW_COUNT = 20;
	public const int MAX_WWW_RETRIES_FRONTEND = 3;
	/// <summary>
	/// Read on timeout; a negative value passes the maxRetries &lt; 0 test, so retries in battle
	/// have no limit.
	/// </summary>
	public const int MAX_WWW_RETRIES_BATTLE = -1;

	/// <summary>
	/// Every registered entry, waiting or running; Update and OnApplicationPause walk it backwards
	/// so RemoveAt keeps the unvisited indices valid.
	/// </summary>
	List<WWWInfo> wwwList = new List<WWWInfo>();
	List<WWWInfo> activeWWWList = new List<WWWInfo>();

	/// <summary>
	/// Handle returned to callers; param1 and param2 keep the factory arguments so StartWWW can
	/// rebuild the same request on a retry.
	/// </summary>
	public class WWWInfo
	{
        public UnityWebRequest  www;
		public WWWType type;
		public string url;
		public object param1;
		public object param2;
		public float startTime;
		/// <summary>
		/// -1 means progress has not been sampled yet; the first check only records a sample, and
		/// later checks measure the stall from it.
		/// </summary>
		public float lastActivityTime;
		public ulong progress;
		public bool started;
		public bool aborted{get;set;}
		public int retryCount;

		string _error;

		public bool IsActive {
			get {
				// False while no request exists, so a queued entry reads as inactive.
				return www != null && !(www.isDone || www.isHttpError || www.isNetworkError);
			}
		}

		public AssetBundle assetBundle {
			get {
				if(www != null && www.downloadHandler != null) {
					if(www.downloadHandler is DownloadHandlerAssetBundle) {
						return (www.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
					} else {
						// Any other handler is read as raw bytes, and each read of this property
						// loads the bundle from memory again.
						return AssetBundle.LoadFromMemory(downloadedBytes);
					}
				}
				return null;
			}
		}

		public Texture2D texture {
			get {
				return www != null && www.downloadHandler != null && www.downloadHandler is DownloadHandlerTexture ? (www.downloadHandler as DownloadHandlerTexture).texture : null;
			}
		}

		public string text {
			get {
				if(www != null && www.downloadHandler != null) {
					if(www.downloadHandler is DownloadHandlerAssetBundle) {
						// because "www.text" in the AssetBundle load mode will attempt to decode an asset bundle as a utf8 string,
						// and in some cases will completely fail to the point of "panic" causes for iOS, we simply
						// overload this return value instead
						return "AssetBundle (can't access test)";
					}

					return www.downloadHandler.text;
				}
				return null;
			}
		}

		public Dictionary<string, string> responseHeaders {
			get {
				return www != null ? www.GetResponseHeaders() : null;
			}
		}

		public string error {
			get {
				if(!string.IsNullOrEmpty(_error)) {
					return _error;
				}
				// Falls back to the request's own error, or null when there is no request.
				return www != null ? www.error : null;
			}
			set {
				_error = value;
			}
		}
		
		public byte[] downloadedBytes {
			get {
				return www != null && www.downloadHandler != null ? www.downloadHandler.data : null;
			}
		}
		
		public long responseCode {
			get {
                return www != null && www.downloadHandler != null ? www.responseCode : 0;
			}
		}
		
		
		public void SetRequestHeader(string key, string value) {
			if(www != null) {
				www.SetRequestHeader(key, value);
			}
		}
		
		public void Abort() {
			// Acts only once and only while the request runs; the aborted flag also ends
			// WaitForWWWCoroutine's inner wait.
			if(!aborted && IsActive) {
				www.Abort();
				aborted = true;
			}
		}

	}

	/// <summary>
	/// Selects the builder StartWWW calls and how it casts param1 and param2.
	/// </summary>
	public enum WWWType {
		newWWW1,
		newWWW2,
		newWWW3,
		newWWW4,
		newWWW5,
		newWWW6,
		newWWW7,
		LoadFromCacheOrDownload1,
		LoadFromCacheOrDownload2
	}

	public WWWInfo newWWW(string url) {
		return RegisterWWW(WWWType.newWWW1, url);
	}

    UnityWebRequest _newWWW(string url) {
        return UnityWebRequest.Get(url);
    }

	public WWWInfo newWWW(string url, Dictionary<string, string> headers) {
		return RegisterWWW(WWWType.newWWW5, url, headers);
	}

    UnityWebRequest _newWWW(string url, Dictionary<string, string> headers) {
        var post = UnityWebRequest.Post(url, headers);

        // https://stackoverflow.com/a/35319901 says this fixes the '100 continue' issue
        post.chunkedTransfer = false;

        return post;
    }

	public WWWInfo newWWW(string url, WWWForm form) {
		return RegisterWWW(WWWType.newWWW6, url, form);
	}

    UnityWebRequest _newWWW(string url, WWWForm form) {
        var post = UnityWebRequest.Post(url, form);

        // https://stackoverflow.com/a/35319901 says this fixes the '100 continue' issue
        post.chunkedTransfer = false;

        return post;
    }

    public WWWInfo newWWW(string url, string etag) {
        return RegisterWWW(WWWType.newWWW7, url, etag);
    }

    /// <summary>
    /// A null or empty etag sends a plain GET with no If-None-Match header.
    /// </summary>
    UnityWebRequest _newWWW(string url, string etag) {

        UnityWebRequest request = UnityWebRequest.Get(url);
        if(!string.IsNullOrEmpty(etag)) {
            request.SetRequestHeader("If-None-Match", etag);
        }

        return request;
    }

	public WWWInfo LoadFromCacheOrDownload(string url, Hash128 version, uint crc = 0) {
		return RegisterWWW(WWWType.LoadFromCacheOrDownload1, url, version, crc);
	}

    UnityWebRequest _LoadFromCacheOrDownload(string url, Hash128 version, uint crc = 0) {
        return UnityWebRequestAssetBundle.GetAssetBundle(url, version, crc);
    }

	public WWWInfo LoadFromCacheOrDownload(string url, uint version, uint crc = 0) {
		return RegisterWWW(WWWType.LoadFromCacheOrDownload2, url, version, crc);
	}

    UnityWebRequest _LoadFromCacheOrDownload(string url, uint version, uint crc = 0) {
        return UnityWebRequestAssetBundle.GetAssetBundle(url, version, crc);
    }

	/// <summary>
	/// While the entry is queued (started false), this only yields frames; once started, it yields
	/// until the request is done, has an error, or has been disposed.
	/// </summary>
	public IEnumerator WaitForWWWCoroutine(WWWInfo info) {
		while(info != null) {
			if(info.started && info.IsActive) {
				do {
					yield return null;
				} while(info.IsActive && !info.aborted);
			}

			yield return null;

			// A timeout retry sets www to null and started to false within one Update call, so the
			// waiter sees started false and keeps waiting for the new request.
			if(info == null || (info.started && (info.www == null || info.www.isDone || info.www.error != null))) {
				break;
			}
		}
	}

	WWWInfo RegisterWWW(WWWType type, string url, object param1 = null, object param2 = null) {

		var info = new WWWInfo();

		info.type = type;
		info.url = url;
		info.param1 = param1;
		info.param2 = param2;

		return RegisterWWW(info);
	}

	/// <summary>
	/// Resets started and the activity sample, so a re-registered timed-out entry is timed afresh;
	/// retryCount is left as it is.
	/// </summary>
	WWWInfo RegisterWWW(WWWInfo info) {
		if(info != null) {
			info.started = false;
			info.startTime = Time.realtimeSinceStartup;
			info.lastActivityTime = -1.0f;

			wwwList.Add(info);

			ActivateWWW(info);
		}
		return info;
	}

	void ActivateWWW(WWWInfo info) {
		// When all 20 slots are taken the entry stays queued, and Update retries activation each
		// frame.
		if(activeWWWList.Count < MAX_ACTIVE_WWW_COUNT) {
			StartWWW(info);
			activeWWWList.Add(info);
		}
	}

	/// <summary>
	/// With deferredStart the request is built but not sent; sending is allowed only while the
	/// request is still modifiable.
	/// </summary>
	void StartWWW(WWWInfo info, bool deferredStart = false) {
		info.started = true;
		switch(info.type) {
			case WWWType.newWWW1: info.www = _newWWW(info.url); break;
			case WWWType.newWWW5: info.www = _newWWW(info.url, (Dictionary<string, string>)info.param1); break;
			case WWWType.newWWW6: info.www = _newWWW(info.url, (WWWForm)info.param1); break;
			case WWWType.newWWW7: info.www = _newWWW(info.url, (string)info.param1); break;
			case WWWType.LoadFromCacheOrDownload1: info.www = _LoadFromCacheOrDownload(info.url, (Hash128)info.param1, (uint)info.param2); break;
			case WWWType.LoadFromCacheOrDownload2: info.www = _LoadFromCacheOrDownload(info.url, (uint)info.param1, (uint)info.param2); break;
		}

        if(!deferredStart) {
            if(info.www != null && info.www.isModifiable) {
                info.www.Send();
            }
        }
	}

	/// <summary>
	/// Drops entries that finished while paused and takes a first progress sample for unsampled
	/// ones, so stall timing starts at resume.
	/// </summary>
	void OnApplicationPause(bool pause) {
		// if you are "un-pausing"  - back in game, check for stuck www requests or even failed requests (i.e. lack of response on iOS sleep)
		if(!pause) {
			// go through all the active requests
			for(int i = wwwList.Count - 1; i >= 0; i--) {
				var info = wwwList[i];
				
				if(!info.started) continue;
					
				if(info.www == null || info.www.isDone || !string.IsNullOrEmpty(info.www.error)) {
					wwwList.RemoveAt(i);
					activeWWWList.Remove(info);
						
					continue;
				} else {
					if(info.lastActivityTime < 0)
					{
						info.lastActivityTime = Time.realtimeSinceStartup;
						info.progress = info.www.downloadedBytes;
						
						continue;
					}
				}
			}
		}
	}

	public void PrintWWWList() {
		for(int i = 0; i < wwwList.Count; i++) {
			var info = wwwList[i];
		}
		
		for(int i = 0; i < activeWWWList.Count; i++) {
			var info = activeWWWList[i];
		}
	}

	/// <summary>
	/// Disposes the request and nulls it; the WWWInfo stays usable, and Update removes it from the
	/// lists on its next pass.
	/// </summary>
	public void DestroyWWW(WWWInfo info) {
		if(info != null && info.www != null) {
			info.www.Dispose();
			info.www = null;
		}
	}

	/// <summary>
	/// Completed entries are removed without being disposed.
	/// </summary>
	void Update() {
		// remove any that are finished
		for(int i = wwwList.Count - 1; i >= 0; i--) {
			var info = wwwList[i];

			if(!info.started) {
				// see if we can start inactive ones
				if(activeWWWList.Count < MAX_ACTIVE_WWW_COUNT) {
					ActivateWWW(info);
				}
				continue;
			}

			if(info.www == null || info.www.isDone || !string.IsNullOrEmpty(info.www.error)) {
				wwwList.RemoveAt(i);
				activeWWWList.Remove(info);

				continue;
			} else if(info.lastActivityTime >= 0) {
				// look for long lapse times
				var changed = info.progress != info.www.downloadedBytes;
				
				if(changed) {
					info.lastActivityTime = Time.realtimeSinceStartup;
					info.progress = info.www.downloadedBytes;
				} else if(info.type != WWWType.LoadFromCacheOrDownload1 &&
				          info.type != WWWType.LoadFromCacheOrDownload2 &&
				   Time.realtimeSinceStartup - info.lastActivityTime >= WWW_TIMEOUT) {

					// Removed from both lists before RegisterWWW adds it back as a fresh queued
					// entry.
					wwwList.RemoveAt(i);
					activeWWWList.Remove(info);

					// DLC needs retries during battle in case they error during download
					// since the retries will still work when we load/init in battle
					var maxRetries = SceneFlowManager.Instance.InBattleScene() ?
						MAX_WWW_RETRIES_BATTLE :
						MAX_WWW_RETRIES_FRONTEND;

					// Frontend example: timeouts with retryCount 0, 1 and 2 retry; at the fourth
					// timeout retryCount is 3, which is not below 3, so the error is set and the
					// request aborted.
					if(maxRetries < 0 ||
					   info.retryCount < maxRetries) {
						DestroyWWW(info);
						info.retryCount++;
						RegisterWWW(info);
					} else {
						info.error = "Timed out & exceeded retry limit";
						info.Abort();
					}
				}
			} else {
				// First sample for a running entry; the stall clock starts here.
				info.lastActivityTime = Time.realtimeSinceStartup;
				info.progress = info.www.downloadedBytes;
				
				continue;
			}
		}
	}
}
}
