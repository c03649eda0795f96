/*
 * At Start, sets the colour of the renderer's second material. Reading materials gives this
 * renderer its own material copies.
 */
using UnityEngine;

public class PodiumPiece : MonoBehaviour
{
    public Renderer MyRenderer;
    public Color color;

    private void Start()
    {
        ChangeColor();
    }

    private void ChangeColor()
    {
        MyRenderer.materials[1].color = color;
    }
}
