/*
 * Loads the current language's font asset bundle, lets Language load the font asset from it, then
 * unloads it. The load coroutine first reuses a bundle the asset bundle manager already holds.
 * Otherwise it waits on loadingSS so that one load runs at a time, stores the result in cached and
 * invokes the callback. UnloadFontAssetBundle releases cached.
 */
using MisaFen;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FontAssetManager : Singleton<FontAssetManager>
{
    public List<TMP_FontAsset> FallbackFonts;

    private AssetBundle cached;

    private bool loadingSS;

    public FontAssetManager()
    {

    }

    public void Start()
    {
        if (Language.DoesNeedFontAssetODB())
        {
            LoadFontAssetBundleAsync(LoadFontAssetCallback);
        }
    }

    public void AssignFallbackFonts(TMP_FontAsset _baseFont)
    {
        _baseFont.fallbackFontAssets = FallbackFonts;
    }

    public Coroutine LoadFontAssetBundleAsync(System.Action<AssetBundle, object> callback = null, object param = null)
    {
        // The coroutine is started on LORNETIAResourceManager's instance, so it runs on that
        // object instead of this one.
        return LORNETIAResourceManager.Instance.StartCoroutine(LoadFontAssetBundleCoroutine(callback, param));
    }

    /// <summary>
    /// Reference holder that lets LoadAssetBundleCallback hand the loaded bundle back to the
    /// waiting coroutine.
    /// </summary>
    private class LoadAssetBundleCallbackParam
    {
        public AssetBundle assetBundle;
    }

    private void LoadAssetBundleCallback(AssetBundle assetBundle, object param)
    {
        LoadAssetBundleCallbackParam p = param as LoadAssetBundleCallbackParam;
        if (p != null)
            p.assetBundle = assetBundle;
    }

    private IEnumerator LoadFontAssetBundleCoroutine(System.Action<AssetBundle, object> callback = null, object param = null, string visualId = "")
    {
        string assetBundleName = string.Empty;
        if (cached == null)
        {
            assetBundleName = WPAssetBundleDownloader.GetBundleNameByPackageType(ODBPackageType.FONT_ASSET, Language.CurrentLanguage().ToString(), false);


            AssetBundle ab = LORNETIAAssetBundleManager.Instance.GetAssetBundleByName(assetBundleName);

            if (ab != null)
            {
                cached = ab;
                if (callback != null) callback.Invoke(cached, param);
                yield break;
            }

            // Another coroutine is loading, so this waits one frame at a time until that coroutine
            // clears the flag.
            while (loadingSS)
            {
                yield return null;
            }

            loadingSS = true;

            LoadAssetBundleCallbackParam p = new LoadAssetBundleCallbackParam();

            bool useODB = LORNETIAResourceManager.Instance.LoadSSFromODB();

            AssetBundleType bundleType = useODB ? AssetBundleType.OD : AssetBundleType.Local;

            yield return LORNETIAResourceManager.Instance.StartCoroutine(
                LORNETIAResourceManager.Instance.LoadAssetBundleCoroutine(false, assetBundleName, LoadAssetBundleCallback, p, true, false, bundleType));

            // p.assetBundle is filled by LoadAssetBundleCallback during the yielded load, and
            // stays null when no bundle was passed back.
            cached = p.assetBundle;

            loadingSS = false;
        }

        if (callback != null) callback.Invoke(cached, param);
    }

    public void UnloadFontAssetBundle()
    {
        // Unity's object test is false for both null and destroyed bundles; clearing cached makes
        // a later load fetch the bundle again.
        if (cached)
        {
            LORNETIAAssetBundleManager.Instance.UnloadAssetBundle(cached);
            cached = null;
        }
    }

    public void LoadFontAssetCallback(AssetBundle _ab, object _object)
    {
        Language.LoadFontAsset(Language.CurrentLanguage());

        // Unloads only when a bundle was delivered, and only after Language has loaded the font
        // asset from it.
        if (_ab != null)
        {
            UnloadFontAssetBundle();
        }
    }
}
