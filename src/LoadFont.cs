/*
 * Sets UILabel.refreshFont from the UIFont on the bundled Internal/font prefab when that prefab
 * loads.
 */
using UnityEngine;

public static class LoadFont
{
    public static void Init()
    {
        GameObject go = Resources.Load("Internal/font") as GameObject;

        if (go != null)
            UILabel.refreshFont = go.GetComponent<UIFont>();
    }
}
