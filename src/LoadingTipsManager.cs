/*
 * Lazily loads 24 localized loading tips, keys loading_tip_0 to loading_tip_23, and returns one of
 * them at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingTipsManager
{
    static LoadingTipsManager instance;
    List<string> _tips = new List<string>();

    public static LoadingTipsManager GetInstance()
    {
        if (instance == null)
        {
            instance = new LoadingTipsManager();
            instance.Init();
        }
        return instance;
    }

    void Init()
    {
        for (int i = 0; i < 24; i++)
        {
            _tips.Add(Localization.Get("loading_tip_" + i ) );
        }
    }

    public string GetRadomTip()
    {
        int count = _tips.Count;
        // The int Random.Range excludes the top, so the index runs from 0 to 23 and always hits a
        // stored tip.
        int index = Random.Range(0, count);
        return _tips[index];
    }
}
