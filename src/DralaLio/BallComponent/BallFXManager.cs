/*
 * Adds nothing to FXManager; its own type marks a ball's effects component.
 */
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class BallFXManager : FXManager
    {
    }
}
