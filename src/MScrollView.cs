/*
 * Calls OnScrollEnd when a ScrollRect reaches its bottom, at most once until the handler re-arms
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MScrollView : MonoBehaviour {
    private ScrollRect scrollRect;
    public Func<ScrollRect, bool> OnScrollEnd;
    public bool isend = false;
    // Use this for initialization
    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Start () {
        scrollRect.onValueChanged.AddListener((value) =>
        {
            OnValueChange(value);           
        });
	}

    void OnValueChange(Vector2 value)
    {
        // A vertical value of 0 is the bottom; OnScrollEnd's result becomes isend, so returning
        // false re-arms it, while returning true, or having no handler, keeps it silent.
        if (value.y <= 0 && !isend)
        {
            isend = true;
            if (OnScrollEnd != null)
            {
                isend = OnScrollEnd(scrollRect);
            }
        }
    }
}
