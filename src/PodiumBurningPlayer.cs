/*
 * Moves a podium character back and forth along x between the Podium's burningMinPos and
 * burningMaxPos while its heading swings from side to side. Update flips the movement sign at each
 * bound. GetRandomDirection sweeps an angle back and forth up to a new random limit on each swing.
 * One child of the model is turned to face the direction of travel.
 */
using UnityEngine;

public class PodiumBurningPlayer : MonoBehaviour
{
    private float burningPlayerMovementSpeed = 4;

    private float movement = -1;
    private float minPos, maxPos;

    private CharacterController _controller;

    private Transform _model;
    private Transform _modelRotaction;

    public float minRangeAngle = 50;
    public float maxRangeAngle = 70;
    public float rotationSpeed = 250;
    private float currentRangeAngle;
    private Vector2 randomInput;
    private float iterationRangeAngle;

    // Start is called before the first frame update
    public void Start()
    {
        // The bounds are read once here, so the Podium instance must already exist and later moves
        // of the bound markers are ignored.
        minPos = SingletonMB<Podium>.Instance.burningMinPos.position.x;
        maxPos = SingletonMB<Podium>.Instance.burningMaxPos.position.x;

        _controller = GetComponent<CharacterController>();
        // This relies on the hierarchy: the model is the first child, and the part that gets
        // rotated is the model's fourth child.
        _model = transform.GetChild(0);
        _model.eulerAngles = Vector3.up * -90;
        _modelRotaction = _model.GetChild(3);
    }

    void Update()
    {
        // The direction only flips after a bound has been passed, so the character can overshoot
        // by one frame's step.
        if (transform.position.x > maxPos)
        {
            movement = -1;
        }
        else if (transform.position.x < minPos)
        {
            movement = 1;
        }

        Vector3 randomDir = GetRandomDirection();
        _controller.Move(movement * randomDir * burningPlayerMovementSpeed * Time.deltaTime);
        _modelRotaction.rotation = Quaternion.LookRotation(movement * randomDir);
    }

    private Vector3 GetRandomDirection()
    {
        float angleToAdd = Time.deltaTime * rotationSpeed;

        // iterationRangeAngle starts at 0, so the first call hits the limit, adds nothing and
        // flips the sweep direction. At 250 per second and 0.02 s frames the angle moves 5 per
        // frame until it would pass a limit picked between 50 and 70. On that frame the angle
        // holds, the direction reverses and a new limit is picked.
        if (Mathf.Abs(currentRangeAngle + angleToAdd) > iterationRangeAngle)
        {
            angleToAdd = iterationRangeAngle - Mathf.Abs(currentRangeAngle);
            angleToAdd *= Mathf.Sign(rotationSpeed);
            rotationSpeed *= -1;

            iterationRangeAngle = Random.Range(minRangeAngle, maxRangeAngle);
        }
        else
        {
            currentRangeAngle += angleToAdd;
        }

        // The angle turns Vector2.right, and the resulting 2D vector is laid onto the XZ plane.
        randomInput = MathUtils.Rotate(Vector2.right, currentRangeAngle);
        return new Vector3(randomInput.x, 0, randomInput.y);
    }
}
