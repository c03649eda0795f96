/*
 * Checks that ETFXRotation turns its object by rotateVector: at 90 degrees per second about y, 50
 * frames end at 90 degrees.
 */
using EpicToonFX;
using UnityEngine;
using Xunit;

public class SmallPartsTests : EngineTest
{
    [Fact]
    public void ETFXRotationTurnsItsTransformByDegreesPerSecond()
    {
        ETFXRotation rotation = new GameObject("fx").AddComponent<ETFXRotation>();
        rotation.rotateVector = new Vector3(0f, 90f, 0f);

        Frames(50);

        Assert.Equal(90f, rotation.transform.eulerAngles.y, 2);
    }
}
