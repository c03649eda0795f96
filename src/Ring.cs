/*
 * A ring indicator whose Image colour is set by ChangeRingColor; it also keeps a list of colours
 * applied. Show, hide and reset do nothing here and are virtual for subclasses.
 * ComponentManagerClient.Reset calls Reset on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ring : MonoBehaviour
{
    [SerializeField] protected Image ring;
    [SerializeField] protected List<Color> avalaibleColors;

    private void Awake()
    {
        Reset();
    }

    public void Start()
    {
        // Replaces the list with an empty one, dropping any colours set in the inspector.
        avalaibleColors = new List<Color>();
    }

    [ContextMenu("Show")]
    public virtual void ShowRing(bool newTarget=false)
    {
    }

    [ContextMenu("Hide")]
    public virtual void HideRing(Color color)
    {
        // Removes the colour from the list, but the image's colour is left as it is.
        if (avalaibleColors.Contains(color))
        {
            avalaibleColors.Remove(color);
        }
    }

    public virtual void Reset()
    {
    }

    public virtual void ChangeRingColor(Color newColor)
    {
        ring.color = newColor;
        // Each colour is stored once; applying it again does not add a duplicate.
        if (!avalaibleColors.Contains(newColor))
        {
            avalaibleColors.Add(newColor);
        }
    }
}
