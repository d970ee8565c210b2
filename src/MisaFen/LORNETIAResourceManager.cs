using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace MisaFen
{
	/// <summary>
	/// Loads the game's assets. This build does not use asset bundles for its own loads: they come
	/// through Resources, and a bundle is only read when a caller gives one.
	/// Loads by coroutine get an id with which they can be waited for or stopped; textures for
	/// images load on demand, the image hidden until its texture is there.
	/// </summary>
	public class LORNETIAResourceManager : LORNETIASingleton<LORNETIAResourceManager>
	{
		const string FAST_UI_SHADER = "UI/Fast";

		static Material sFastUIMaterial;
		static Dictionary<string, AudioMixerGroup> sMixerGroups = new Dictionary<string, AudioMixerGroup>();

		bool mUsingAssetBundles;
		int mNextLoadId = 1;
		Dictionary<int, Coroutine> mLoads = new Dictionary<int, Coroutine>();
		Dictionary<Image, string> mImageLoads = new Dictionary<Image, string>();

		public bool IsUsingAssetBundles()
		{
			return mUsingAssetBundles;
		}

		/// <summary>
		/// The second flag says whether loaded bundles are kept; no bundle is loaded, so only the
		/// first matters.
		/// </summary>
		public void SetUsingAssetBundles(bool use, bool keepLoaded)
		{
			mUsingAssetBundles = use;
		}

		/// <summary>
		/// Whether superstar assets come from the on-demand bundles rather than Resources.
		/// </summary>
		public bool LoadSSFromODB()
		{
			return mUsingAssetBundles;
		}

		public UnityEngine.Object LoadResource(string path)
		{
			return Resources.Load(path);
		}

		public UnityEngine.Object LoadResource(string path, Type type)
		{
			return Resources.Load(path, type);
		}

		public T LoadResource<T>(string path) where T : UnityEngine.Object
		{
			return Resources.Load<T>(path);
		}

		/// <summary>
		/// From the bundle when one is given (the asset named as the path's file), else from
		/// Resources; with fallbackToResources a bundle that lacks it falls back to Resources too.
		/// </summary>
		public UnityEngine.Object LoadResource(AssetBundle bundle, string path, AssetBundleType bundleType, bool fallbackToResources = false)
		{
			if (bundle != null)
			{
				UnityEngine.Object found = bundle.LoadAsset(Path.GetFileName(path), typeof(UnityEngine.Object));
				if (found != null || !fallbackToResources)
				{
					return found;
				}
			}
			return Resources.Load(path);
		}

		/// <summary>
		/// Starts a load; callback gets the asset (null when none) and param on a later frame. The
		/// id returned waits for it (EnumerateLoadResourceCoroutine) or stops it.
		/// </summary>
		public int StartLoadResourceCoroutine(string path, Type type, string bundleName, Action<object, object> callback, object param = null, bool fallbackToResources = true, AssetBundleType bundleType = AssetBundleType.None, bool async = true, bool lowPriority = false, bool unused = false)
		{
			int id = mNextLoadId++;
			mLoads[id] = StartCoroutine(LoadResourceRoutine(id, path, type ?? typeof(UnityEngine.Object), callback, param));
			return id;
		}

		IEnumerator LoadResourceRoutine(int id, string path, Type type, Action<object, object> callback, object param)
		{
			ResourceRequest request = Resources.LoadAsync(path, type);
			yield return request;
			mLoads.Remove(id);
			if (callback != null)
			{
				callback(request.asset, param);
			}
		}

		public IEnumerator EnumerateLoadResourceCoroutine(int loadId)
		{
			while (mLoads.ContainsKey(loadId))
			{
				yield return null;
			}
		}

		/// <summary>
		/// Stops a load before its callback runs.
		/// </summary>
		public void StopLoadResourceCoroutine(int loadId, bool removeOnly)
		{
			Coroutine load;
			if (mLoads.TryGetValue(loadId, out load))
			{
				StopCoroutine(load);
				mLoads.Remove(loadId);
			}
		}

		/// <summary>
		/// Stops every running load, the texture loads of images among them.
		/// </summary>
		public void ForceStopAllResourceCoroutine(bool includeImages)
		{
			foreach (Coroutine load in mLoads.Values)
			{
				StopCoroutine(load);
			}
			mLoads.Clear();
			if (includeImages)
			{
				foreach (Image image in new List<Image>(mImageLoads.Keys))
				{
					RemoveOdlLoadingIcon(image);
				}
			}
		}

		/// <summary>
		/// The callback gets the bundle from LORNETIAAssetBundleManager on the next frame, or null
		/// when none ships, and the caller then loads from Resources.
		/// </summary>
		public IEnumerator LoadAssetBundleCoroutine(bool isDependency, string bundleName, Action<AssetBundle, object> callback, object param, bool cache, bool unloadAfter, AssetBundleType bundleType)
		{
			yield return null;
			AssetBundle bundle = LORNETIASingleton<LORNETIAAssetBundleManager>.Instance.GetAssetBundleByName(bundleName);
			if (callback != null)
			{
				callback(bundle, param);
			}
		}

		/// <summary>
		/// The message gives the load's id, with which StopLoadResourceCoroutine stops it, and the
		/// texture once it is there; null when there is no image or path.
		/// </summary>
		public LORNETIAResourceTextureMessage LoadOnDemandLooseTextureToImage(string path, Image image, Action<UnityEngine.Object> onLoaded = null, Action<float> onProgress = null, bool setNativeSize = false, bool hideWhileLoading = true, Action onDone = null, float scale = 0.25f, bool loadOnSmallerScale = false)
		{
			return StartImageLoad(path, image, setNativeSize, hideWhileLoading, (texture) =>
			{
				if (onProgress != null)
				{
					onProgress(1f);
				}
				if (onLoaded != null)
				{
					onLoaded(texture);
				}
				if (onDone != null)
				{
					onDone();
				}
			});
		}

		public void LoadOnDemandLooseTextureToImage(string path, Image image, Action<UnityEngine.Object> onLoaded, Action<string, Texture, object> callback)
		{
			LoadOnDemandLooseTextureToImage(path, image, onLoaded, callback, false, true, null, 0.25f, false);
		}

		/// <summary>
		/// As above, with a callback that gets the path, the texture and callbackParam.
		/// </summary>
		public void LoadOnDemandLooseTextureToImage(string path, Image image, Action<UnityEngine.Object> onLoaded, Action<string, Texture, object> callback, bool setNativeSize, bool hideWhileLoading, object callbackParam, float scale, bool loadOnSmallerScale)
		{
			StartImageLoad(path, image, setNativeSize, hideWhileLoading, (texture) =>
			{
				if (onLoaded != null)
				{
					onLoaded(texture);
				}
				if (callback != null)
				{
					callback(path, texture, callbackParam);
				}
			});
		}

		LORNETIAResourceTextureMessage StartImageLoad(string path, Image image, bool setNativeSize, bool hideWhileLoading, Action<Texture2D> done)
		{
			if (image == null || string.IsNullOrEmpty(path))
			{
				return null;
			}
			mImageLoads[image] = path;
			if (hideWhileLoading)
			{
				image.enabled = false;
			}
			LORNETIAResourceTextureMessage message = new LORNETIAResourceTextureMessage(path, image, mNextLoadId++);
			mLoads[message.LoadId] = StartCoroutine(ImageLoadRoutine(message, setNativeSize, done));
			return message;
		}

		IEnumerator ImageLoadRoutine(LORNETIAResourceTextureMessage message, bool setNativeSize, Action<Texture2D> done)
		{
			string path = message.Path;
			Image image = message.Image;
			ResourceRequest request = Resources.LoadAsync<Texture2D>(path);
			yield return request;
			mLoads.Remove(message.LoadId);
			string pending;
			// A later load into the same image, or RemoveOdlLoadingIcon, replaces this one.
			if (image == null || !mImageLoads.TryGetValue(image, out pending) || pending != path)
			{
				yield break;
			}
			mImageLoads.Remove(image);
			Texture2D texture = request.asset as Texture2D;
			message.Texture = texture;
			if (texture != null)
			{
				image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				if (setNativeSize)
				{
					image.rectTransform.SetWidth(texture.width);
					image.rectTransform.SetHeight(texture.height);
				}
			}
			image.enabled = true;
			done(texture);
		}

		public bool IsODLLoading(string path, Image image)
		{
			string pending;
			return image != null && mImageLoads.TryGetValue(image, out pending) && pending == path;
		}

		/// <summary>
		/// Drops the image's pending texture load and shows the image as it is.
		/// </summary>
		public void RemoveOdlLoadingIcon(Image image)
		{
			if (image != null && mImageLoads.Remove(image))
			{
				image.enabled = true;
			}
		}

		/// <summary>
		/// Gives every UI graphic under root the shared fast UI material.
		/// </summary>
		public static void ApplyFastUIShaderToChildren(GameObject root)
		{
			if (root == null)
			{
				return;
			}
			if (sFastUIMaterial == null)
			{
				sFastUIMaterial = new Material(Shader.Find(FAST_UI_SHADER));
			}
			foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(true))
			{
				if (graphic.material == null)
				{
					graphic.material = sFastUIMaterial;
				}
			}
		}

		/// <summary>
		/// Audio loaded with an object may bring its own copy of a mixer group; each source is put
		/// back on the game's group of that name (the first one seen).
		/// </summary>
		public static void FixAudioMixers(GameObject root)
		{
			foreach (AudioSource source in root.GetComponentsInChildren<AudioSource>(true))
			{
				AudioMixerGroup group = source.outputAudioMixerGroup;
				if (group == null)
				{
					continue;
				}
				AudioMixerGroup known;
				if (sMixerGroups.TryGetValue(group.name, out known) && known != null)
				{
					source.outputAudioMixerGroup = known;
				}
				else
				{
					sMixerGroups[group.name] = group;
				}
			}
		}
	}
}
