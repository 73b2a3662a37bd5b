/*
 * Every frame, in edit mode too, places the active children in columns of three, offsetting each
 * by multiples of its own size, and then marks the layout for rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class PieSliceLayout : UIBehaviour
{
    [SerializeField]
    bool _backwardCoords;

    void Update()
    {
        Layout();
    }

    public void Layout()
    {
        List<RectTransform> childList = new List<RectTransform>();
        foreach (RectTransform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                childList.Add(child);
            }
        }

        if (childList.Count > 0)
        {
            int col = 0;
            int row = 0;
            for (int i = childList.Count - 1; i >= 0; i--)
            {
                var child = childList[i];

                if (_backwardCoords)
                {
                    col = i / 3;
                    row = (i + 1) % 3;
                }
                else
                {
                    // Forward order counts from the last active child. With five children, child 4
                    // goes to column 0 row 0, child 2 to column 0 row 2, and child 0 to column 1
                    // row 1.
                    col = (childList.Count - 1 - i) / 3;
                    row = (childList.Count - 1 - i) % 3;
                }

                child.anchoredPosition = new Vector2(child.sizeDelta.x * col, child.sizeDelta.y * row);
            }
        }

        SetDirty();
    }

    void SetDirty()
    {
        UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }
}
