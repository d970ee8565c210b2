/*
 * Holds one language's TMP font asset and its materials, attaches the FontAssetManager fallback
 * fonts to that font once, and finds the stored material whose name ends with another material's
 * suffix.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontMaterialHolder : MonoBehaviour
{
    public LanguageCode Language;
    public TMP_FontAsset FontAsset;
    public Material[] FontMaterials;
    private bool mIsFallbackSet = false;

    public FontMaterialHolder()
    {

    }

    public void AssignFallbackFonts()
    {
        // Fallbacks are set once; if no FontAssetManager exists yet, the flag stays false and a
        // later call retries.
        if (mIsFallbackSet)
        {
            return;
        }
        if (FontAssetManager.HasInstance)
        {
            FontAssetManager.Instance.AssignFallbackFonts(FontAsset);
            mIsFallbackSet = true;
        }
    }

    public TMP_FontAsset GetFontAsset()
    {
        AssignFallbackFonts();
        return FontAsset;
    }

    public Material GetFontMaterial(Material _originalMat)
    {
        string name = _originalMat.name;
        int index = name.IndexOf('_');
        string suffix = string.Empty;
        Material selecteddMat = null;
        // The suffix starts at the first underscore, so "Body_Shadow" gives "_Shadow"; a name with
        // no underscore, or no matching material, returns null.
        if (index != -1 && index < name.Length)
        {
            suffix = name.Substring(index);
            selecteddMat = FontMaterials.Find(match => match != null && match.name.EndsWith(suffix));
        }
        return selecteddMat;
    }
}
