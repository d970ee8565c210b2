/*
 * A singleton that lazily builds the post-match UI prefab and hands out its controller. On Start
 * it waits for UIManager to finish init, sets prefabName, and points an existing controller's
 * canvas at the scene UI camera. GetController loads and instantiates the prefab synchronously on
 * first use, assigns the camera, caches the requested component and re-enables its canvas.
 * DestroyController removes the instance so the next GetController builds a new one.
 */
using MisaFen;
using System.Collections;
using UnityEngine;
using WP.LORNETIA.UI;

public class PostMatchPanelLoader : Singleton<PostMatchPanelLoader>
{
    public Camera UICameraFromScene;
    MonoBehaviour theController;
    public string prefabName;

    void Start()
    {
        StartCoroutine(DelayInit());
    }

    IEnumerator DelayInit()
    {
        // Wait for UIManager...
        while(Singleton<UIManager>.Instance.InitDone == false)
        {
            yield return null;
        }

        if(Singleton<UIManager>.HasInstance == true)
        {
            // Replaces any inspector value once the UI manager exists; a GetController call made
            // before this runs uses the earlier value.
            prefabName = "UI/All/UI_Battle_PostMatch_r16";
        }

        // Fix uiCamera...
        if (theController != null)
        {
            GameObject go = theController.gameObject;
            if (UICameraFromScene != null)
            {
                Canvas c = go.GetComponent<Canvas>();
                if (c != null)
                {
                    c.worldCamera = UICameraFromScene;
                }
            }
        }
    }

    /// <summary>
    /// The first call's T decides which component is cached. A later call with a different T casts
    /// the cached one and gets null if it isn't that type.
    /// </summary>
    public T GetController<T>() where T : MonoBehaviour
    {
        if (null == theController)
        {
            // HACK: sync load...
            UnityEngine.Object obj = LORNETIAResourceManager.Instance.LoadResource(prefabName);
            GameObject prefabObj = obj as GameObject;
            GameObject go = UnityExtensions.InstantiateAsChild(gameObject, prefabObj);
            
            if (null != go)
            {
                if (UICameraFromScene != null)
                {
                    Canvas c = go.GetComponent<Canvas>();
                    if (c != null)
                    {
                        c.worldCamera = UICameraFromScene;
                    }
                }
                // If the prefab has no T, the instance stays in the scene but theController stays
                // null, so the next call instantiates the prefab again.
                theController = go.GetComponent<T>();
            }
        }

        if (theController != null)
        {
            Canvas c = theController.GetComponent<Canvas>(); ;

            if(c.enabled == false)
            {
                c.enabled = true;
            }
        }

        return theController as T;
    }

    public bool HasController()
    {
        return theController != null;
    }

    public void DestroyController()
    {
        // The controller is dereferenced without a check, so call this only while HasController is
        // true.
        Destroy(theController.gameObject);
        theController = null;
    }
}
