/*
 * Base class for store tiles: it holds the tile's index and a processing callback, and it tints
 * the background and swaps sprites. Setup must run first so that OnClick has a callback and
 * itemIndex has a value.
 */
using MisaFen;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FullInspector;

public class StoreTile : MonoBehaviour {
    public delegate void OnProcess(StoreTile tile);

    public Image BGImage;
    /// <summary>
    /// Tint colors picked by index in ApplyTint; an index at or beyond the array length leaves the
    /// color unchanged.
    /// </summary>
    public Color[] BGTints;

    public int itemIndex { get; private set; }

    public void ApplyTint(int ind) {
        if (BGImage && BGTints != null && ind < BGTints.Length)
            BGImage.color = BGTints[ind];
    }

    OnProcess mOnProcess = null;

    /// <summary>
    /// Passes this tile to the callback given in Setup; before Setup the click does nothing.
    /// </summary>
    public virtual void OnClick() {
        if (mOnProcess != null)
            mOnProcess(this);
    }

    public virtual void Setup(OnProcess process, int idx) {
        mOnProcess = process; itemIndex=idx;
    }

    /// <summary>
    /// Kept per tile and passed by reference so StoreMain.SetSprite can record and reuse each
    /// image's original size.
    /// </summary>
    private Dictionary<Image, Vector2> originalImageSizes = new Dictionary<Image, Vector2>();
    public void SetSprite(Image image, Sprite sprite) {
        StoreMain.SetSprite(image, sprite, ref originalImageSizes);
    }
}
