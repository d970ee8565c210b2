/*
 * Shows a weapon reward as two swipeable pages, one at level 1 and one at max level, with pips
 * marking the current page. Populate creates the second page from the first when none is assigned,
 * fills both pages and moves the content to the first page position. On each frame with no drag or
 * snap in progress, CheckSnap finds the nearest page position and lights its pip. If the content
 * lies outside every page's threshold, it starts a short coroutine that slides the content to that
 * page. The drag handlers and the coroutine share isSnapping, which keeps the check from running
 * during either.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WeaponRewardPreviewTooltip : MonoBehaviour, UIToolTipScreen
{
    public ScrollRect scroller;
    public GameObject WeaponPagesRoot;
    public GameObject WeaponPagesContent;
    public WeaponRewardPreviewTooltipPage WeaponPage1;
    public WeaponRewardPreviewTooltipPage WeaponPage2;
    public Image[] img_pagePips;
    public Color onColor;
    public Color offColor;
    /// <summary>
    /// Local x positions of the content for each page. img_pagePips uses the same indexes, and
    /// Populate starts at index 0.
    /// </summary>
    public float[] pageXcoord;
    bool isSnapping;
    Coroutine snapCo;
    /// <summary>
    /// Half-width of the band around each page position inside which no snap starts. For a page at
    /// 0, positions strictly between -50 and 50 count as being on that page.
    /// </summary>
    private float threshold = 50f;

    void Update()
    {
        if (!isSnapping)
            CheckSnap(WeaponPagesContent.transform.localPosition.x);
    }

    public void Populate(UIScreen.ScreenInfo info)
    {
        scroller.inertia = false; //no inertia/bounce: won't scroll to 0 on open
        WeaponData weaponData = info.Get<WeaponData>("WeaponData");
        if(WeaponPage2 == null)
        {
            var weaponPage2Go = WeaponPagesContent.InstantiateAsChild(WeaponPage1.transform).gameObject;
            WeaponPage2 = weaponPage2Go.GetComponent<WeaponRewardPreviewTooltipPage>();
        }

        WeaponPage1.Populate(weaponData);
        WeaponPage2.Populate(weaponData, showAtMax: true);
        WeaponPagesContent.transform.SetLocalPositionX(pageXcoord[0]);
    }

    #region ScrollSlideLogic

    /// <summary>
    /// Inertia is turned on only when no snap is running. In both cases isSnapping stays true until
    /// OnEndDrag, so Update skips CheckSnap while the drag lasts.
    /// </summary>
    public void OnBeginDrag()
    {
        if (!isSnapping)
        {
            scroller.inertia = true;
        }

        isSnapping = true;
    }

    public void OnEndDrag()
    {
        isSnapping = false;
    }

    public void CheckSnap(float currXpos)
    {
        bool isWithinPageSnapThreshold = false;
        float shortestDistance = 9999f;
        int shortestDistancePageIdx = -1;

        for (int i = 0; i < pageXcoord.Length; i++)
        {
            //check curr position against all threshold positions
            if (currXpos > pageXcoord[i] - threshold && currXpos < pageXcoord[i] + threshold)
            {
                isWithinPageSnapThreshold = true;
            }

            //check shortest distance
            if (Mathf.Max(currXpos, pageXcoord[i]) - Mathf.Min(currXpos, pageXcoord[i]) < shortestDistance)
            {
                shortestDistance = Mathf.Max(currXpos, pageXcoord[i]) - Mathf.Min(currXpos, pageXcoord[i]);
                shortestDistancePageIdx = i;
            }
        }

        if(!isWithinPageSnapThreshold && shortestDistancePageIdx != -1) //outside every page threshold and closest page found
        {
            StartSnap(currXpos, pageXcoord[shortestDistancePageIdx]);
        }

        //set page pip colors
        if(shortestDistancePageIdx != -1)
        {
            for (int i = 0; i < img_pagePips.Length; i++)
            {
                if (i == shortestDistancePageIdx)
                {
                    img_pagePips[i].color = onColor;
                }
                else
                {
                    img_pagePips[i].color = offColor;
                }
            }
        }
    }

    void StartSnap(float startingXpos, float endingXpos)
    {
        // Stops any earlier snap so that two coroutines never move the content at once.
        if (snapCo != null)
            StopCoroutine(snapCo);

        snapCo = StartCoroutine(SnapSequence(startingXpos, endingXpos));
    }

    IEnumerator SnapSequence(float startingXpos, float endingXpos)
    {
        scroller.inertia = false;
        isSnapping = true;

        float timePassed = 0;
        float timeMax = 0.2f;
        float pct = 0;

        // Moves x from start to end over 0.2 seconds, one step per frame, keeping y and z. Inertia
        // stays off meanwhile and is turned back on at the end.
        while (pct < 1f)
        {
            timePassed += Time.deltaTime;
            pct = Mathf.Clamp01(timePassed / timeMax);

            WeaponPagesContent.transform.localPosition = new Vector3(Mathf.Lerp(startingXpos, endingXpos, pct), WeaponPagesContent.transform.localPosition.y, WeaponPagesContent.transform.localPosition.z);
            yield return null;
        }

        scroller.inertia = true;

        isSnapping = false;
    }

    #endregion

}
