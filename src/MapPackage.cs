/*
 * Holds map building prefabs, scene objects and per-path colors, and answers color lookups by
 * MapPathType. Init copies SubPath1 to SubPath5 into a list that GetPathColor and GetVFXColor
 * index by the enum's integer value. Main reads MainPath directly. Init must run before any
 * sub-path lookup, because the list starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapPackage : MonoBehaviour
{
    public GameObject[] Bld_8x8;
    public GameObject[] Bld_8x4;

    [Space(10)]
    [Header("Path Colors")]
    public MapPathColorSet MainPath;
    public MapPathColorSet SubPath1;
    public MapPathColorSet SubPath2;
    public MapPathColorSet SubPath3;
    public MapPathColorSet SubPath4;
    public MapPathColorSet SubPath5;

    public GameObject Cylinder;
    public GameObject Sky;
    public GameObject BossNode;
    public GameObject QuestNode;

    [System.Serializable]
    public class MapPathColorSet
    {
        /// <summary>
        /// Each color stays yellow unless it is set in the inspector.
        /// </summary>
        public Color PathColor = Color.yellow;
        public Color ClickVFXColor1 = Color.yellow;
        public Color ClickVFXColor2 = Color.yellow;
    }

    //! Private Vars
    List<MapPathColorSet> mSubPathColors = new List<MapPathColorSet>();

    /// <summary>
    /// List position n answers the MapPathType whose integer value is n, so the order of these adds
    /// matters.
    /// </summary>
    public void Init()
    {
        //! Assign Path Colors to the list
        mSubPathColors.Add(SubPath1);
        mSubPathColors.Add(SubPath2);
        mSubPathColors.Add(SubPath3);
        mSubPathColors.Add(SubPath4);
        mSubPathColors.Add(SubPath5);
    }

    public Color GetPathColor(MapPathType pathType)
    {
        if (pathType == MapPathType.Main)
            return MainPath.PathColor;
        else
            return mSubPathColors[(int)pathType].PathColor;
    }

    public void DestroySelf()
    {
        // Destroys the whole GameObject, not only this component.
        Destroy(gameObject);
    }

    /// <summary>
    /// _index 0 picks ClickVFXColor1 and 1 picks ClickVFXColor2; any other index falls through to
    /// black.
    /// </summary>
    public Color GetVFXColor(MapPathType pathType, int _index)
    {
        switch (_index)
        {
            case 0:
                if (pathType == MapPathType.Main)
                    return MainPath.ClickVFXColor1;
                else
                    return mSubPathColors[(int)pathType].ClickVFXColor1;
            case 1:
                if (pathType == MapPathType.Main)
                    return MainPath.ClickVFXColor2;
                else
                    return mSubPathColors[(int)pathType].ClickVFXColor2;
            default:
                break;
        }

        return Color.black;
   }

    //! Helper Function
    Color GetColorFromString(string color)
    {
        // Parses text such as "[255,128,0]" or "[255,128,0,255]". Brackets are stripped, the text
        // is split on commas, and each part is divided by 255, so 128 becomes about 0.502. With
        // four or more parts the fourth is alpha; otherwise Unity's three-argument Color sets
        // alpha to 1.
        string s = color.Replace("[", string.Empty);
        s = s.Replace("]", string.Empty);

        string[] sA = s.Split(',');
        if (sA.Length > 3)
        {
            float r1 = float.Parse(sA[0]) / 255f;
            float r2 = float.Parse(sA[1]) / 255f;
            float r3 = float.Parse(sA[2]) / 255f;
            float r4 = float.Parse(sA[3]) / 255f;

            return new Color(r1, r2, r3, r4);
        }
        else
        {
            float r1 = float.Parse(sA[0]) / 255f;
            float r2 = float.Parse(sA[1]) / 255f;
            float r3 = float.Parse(sA[2]) / 255f;
            
            return new Color(r1, r2, r3);          
        }
    }
}
