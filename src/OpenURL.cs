/*
 * Opens the string in url through Application.OpenURL each time OpenUrl is called.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{
    public string url;

    public void OpenUrl()
    {
        Application.OpenURL(url);
    }
}
