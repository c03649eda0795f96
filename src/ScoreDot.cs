/*
 * Declares four score dot kinds and a pool release interface.
 */
using DG.Tweening;
using Lean.Pool;
using UnityEngine;
using MoreMountains.Feedbacks;
using TMPro;

public enum ScoreDotType
{
 Start,
 Basic,
 Special,
 Goal
}

internal interface IPoolOject
{
    void OnRelease();
}
