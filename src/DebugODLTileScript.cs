/*
 * Loads one on-demand loose texture into an Image and labels it with its path.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugODLTileScript : MonoBehaviour
{
	public Image		im;
	public Image		bg;
	public LORNETIATextMeshProUGUI		pathLabel;

	public void Start()
	{
	}

    public void Populate(string path)
    {
        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage
            (
                   path,                          //texture path
                   im,                                      //image to load it into                
                   null,
                   ReturnTextureFromODL
            );

        // The label is set right away, without waiting for the texture to finish loading.
        pathLabel.text = path;
    }

    void ReturnTextureFromODL(string name, Texture _loadedTexture, object obj)
    {
        // Only a Texture2D resizes the image to its pixel width and height. Any other texture
        // keeps the current rect size.
        Texture2D tex = _loadedTexture as Texture2D;
        if (tex != null)
        {
            im.rectTransform.SetWidth(tex.width);
            im.rectTransform.SetHeight(tex.height);
        }
    }
}
