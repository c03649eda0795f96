/*
 * Holds the component manager and text used by a speed display.
 */
using MoreMountains.Tools;
using DralaLio;
using UnityEngine;
using UnityEngine.UI;

public class SpeedCanvas : MonoBehaviour
{
    public ComponentManagerClient componentManager;
    public Text speedText;
}
