/*
 * Shows a floating damage number for one of two players, plays one of that player's tween
 * controllers, and destroys itself when the tween ends. A static per-player list, shared by every
 * instance, records which controller slot each live indicator took, so overlapping indicators
 * rotate through the slots. The list is emptied only once every entry is marked done, so slot
 * numbering restarts at zero after a quiet spell.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

public class DamageIndicator : MonoBehaviour
{
    public LORNETIATextMeshProUGUI damageLabel;
    public UITweenController[] tweenControllers_P1;
    public UITweenController[] tweenControllers_P2;

    /// <summary>
    /// Index 0 holds player 1's entries and index 1 holds player 2's; each entry is a slot number
    /// while its tween plays and -1 once it is done.
    /// </summary>
    static List<int>[] playingList = { new List<int>(), new List<int>() };

    class CallbackParam
    {
        public int idx;
        public int playerIndex;
        public CallbackParam(int i, int pi)
        {
            idx = i;
            playerIndex = pi;
        }
    }

    public void Setup(int playerIndex, int damage)
    {
        Color red = Color.red;
        Color green = Color.green;

        if (damageLabel != null)
        {
            damageLabel.text = Mathf.Abs(damage).ToString();
            // Damage of zero or more shows red; a negative value is shown without its sign, in
            // green.
            damageLabel.color = (damage >= 0) ? red : green;
        }

        UITweenController[] tweenControllers = null;

        switch (playerIndex)
        {
            case 0:
                tweenControllers = tweenControllers_P1;
                break;
            case 1:
                tweenControllers = tweenControllers_P2;
                break;
        }

        if (tweenControllers != null)
        {
            var index = GetTweenIndex(playerIndex);
            if (index >= 0 && index < tweenControllers.Length)
            {
                if (tweenControllers[index] != null)
                {
                    var idx = index;
                    playingList[playerIndex].Add(index);
                    // The callback is given the entry's position in the list rather than the slot,
                    // so it can mark exactly that entry done.
                    index = playingList[playerIndex].Count - 1;

                    tweenControllers[idx].PlayWithCallbackAndParam(TweenDoneCallback, new CallbackParam(index, playerIndex), true);
                }
            }
        }
    }

    void TweenDoneCallback(object param)
    {
        CallbackParam cp = (CallbackParam)param;
        int idx = cp.idx;
        if (idx >= 0 && idx < playingList[cp.playerIndex].Count)
            playingList[cp.playerIndex][idx] = -1;

        bool bClear = true;
        for (int i = 0; i < playingList[cp.playerIndex].Count; ++i)
        {
            if (playingList[cp.playerIndex][i] >= 0)
            {
                bClear = false;
                break;
            }
        }

        if (bClear)
            playingList[cp.playerIndex].Clear();

        Destroy(gameObject);
    }

    int GetTweenIndex(int playerIndex)
    {
        UITweenController[] tweenControllers = null;

        switch (playerIndex)
        {
            case 0:
                tweenControllers = tweenControllers_P1;
                break;
            case 1:
                tweenControllers = tweenControllers_P2;
                break;
        }

        // Round-robin by list length: with three controllers and entries 0, 1 and 2 still listed,
        // the fourth indicator gets slot 3 % 3 = 0.
        return playingList[playerIndex].Count % tweenControllers.Length;
    }
}
