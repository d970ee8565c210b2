using UnityEngine;
using System.IO;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace MisaFen {
public class LORNETIAUtils : MonoBehaviour
{
    public static void SetLayerRecursive(GameObject obj, int l)
    {
        if(obj == null) return;
        obj.layer = l;
        foreach(Transform child in obj.transform)
        {
            SetLayerRecursive(child.gameObject, l);
        }
    }

    public static Camera FindCameraForLayer (int layer) {
        var cams = Component.FindObjectsOfType(typeof(Camera));
        return FindCameraForLayer(layer, cams);
    }

    public static Camera FindCameraForLayer (int layer, UnityEngine.Object[] cameras) {
        if(cameras != null) {
            int layer_mask = 1 << layer;
            for(int i = 0; i < cameras.Length; i++) {
                var cam = cameras[i] as Camera;
                if(cam != null) {
                    if((cam.cullingMask & layer_mask) == layer_mask) {
                        return cam;
                    }
                }
            }
        }

        return null;
    }

    public static string FixPathForLowRes(string path) {
        return FixPathForLowRes(path, KFFLODManager.IsLowEndDevice());
    }

    public static string FixPathForLowRes(string path, bool lowRes) {
        var dir = Path.GetDirectoryName(path);
        var file = Path.GetFileName(path);
        return dir + "/" + GetPrefabName(file, lowRes);
    }

    public static string GetPrefabName(string name) {
        return GetPrefabName(name, KFFLODManager.IsLowEndDevice());
    }

    public static string GetPrefabName(string name, bool lowRes) {
        // see if low res load of prefab
        if(lowRes &&
           !name.StartsWith("low_")) {
            name = "low_" + name;
        }
        return name;
    }
    
    public static bool GetWebFileSize(string url, out int size) {
        var req = System.Net.WebRequest.Create(url);
        req.Method = "HEAD";
        try {
            using (var resp = req.GetResponse())
            {
                int ContentLength;
                if (int.TryParse(resp.Headers.Get("Content-Length"), out ContentLength)) {
                    size = ContentLength;
                    WPAnalyticsManager.Instance.ReportStartupTime("GET_WEB_SIZE : " + url, false);
                    return true;
                }
            }
        } catch (System.Exception) {}
        size = 0;
        return false;
    }

    public static Vector3 GetScale(Transform t) {
        Vector3 scale = Vector3.one;
        while(t != null) {
            var s = t.localScale;
            scale.x *= s.x;
            scale.y *= s.y;
            scale.z *= s.z;
            t = t.parent;
        }
        return scale;
    }
    
    public static void FixImageAspect(UnityEngine.UI.Image image, Sprite sprite, Rect rect, bool ? spriteFitToWidth = null) {
        if(image != null && sprite != null) {
            var spriteRect = sprite.rect;
            if(spriteRect.height > 0.0f) {
                var spriteRatio = sprite.rect.width / sprite.rect.height;
                Vector2 s;
                if(spriteFitToWidth == null && spriteRatio < 1.0 || spriteFitToWidth == false) {
                    s =
                        new Vector2(rect.height * spriteRatio,
                                    rect.height);
                } else {
                    s =
                        new Vector2(rect.width,
                                    rect.width / spriteRatio);
                }
                
                image.rectTransform.SetSize(s);
            }
        }
    }
    
    public static void FixImageAspect(UnityEngine.UI.Image image, Rect rect, bool ? spriteFitToWidth = null) {
        FixImageAspect(image, image.sprite, rect, spriteFitToWidth);
    }
}
}
