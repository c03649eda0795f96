/*
 * Vibrates the joysticks of the Rewired player matching a PlayerItemClient when that item's ball
 * or wall collision properties fire, and also offers kick rumbles for direct calls. Init binds the
 * item and subscribes, and enabling or disabling the component later adds or removes the
 * subscriptions.
 */
using UnityEngine;
using Rewired;


public class HDRumbleController : MonoBehaviour
{
    public TextAsset kickStartRumbleFile, wallImpactRumbleFile, ballImpactRumbleFile, kickEndRumbleFile;

	private PlayerItemClient _playerItem;
    
	void Start ()
    {
	}

    private void Update()
    {
    }

    private void OnEnable()
    {

        // Before Init there is no item to subscribe to; Init makes the first subscription, and
        // OnDisable removes both by owner.
        if (_playerItem == null)
            return;

        _playerItem.Property_BallCollision.AddEvent(BallCollisionRumble, this);
        _playerItem.Property_WallCollision.AddEvent(WallCollisionRumble, this);
    }

    private void OnDisable()
    {
        if (_playerItem == null)
            return;

        _playerItem.Property_BallCollision.RemoveEvent(this);
        _playerItem.Property_WallCollision.RemoveEvent(this);
    }

    public void Init(PlayerItemClient playerItem)
    {
        _playerItem = playerItem;
        _playerItem.Property_BallCollision.AddEvent(BallCollisionRumble, this);
        _playerItem.Property_WallCollision.AddEvent(WallCollisionRumble, this);
    }

    public void StartRumble(TextAsset rumbleFile)
    {
        // The item's PlayerId is used as the Rewired player index.
        var player = ReInput.players.GetPlayer((int)_playerItem.Player.PlayerId);

        // return if unassigned
        if (player == null)
            return;

        for (int i = 0; i < player.controllers.joystickCount; i++)
        {
            Joystick joystick = player.controllers.Joysticks[i];
            // Sets motor 0 to full level for 0.1 seconds on every joystick the player owns.
            joystick.SetVibration(0, 1f, 0.1f);
        }
    }

    public void KickEndRumble()
    {
        if (kickEndRumbleFile != null)
            StartRumble(kickEndRumbleFile);
    }

    public void KickStartRumble()
    {
        if (kickStartRumbleFile != null)
            StartRumble(kickStartRumbleFile);
    }

    public void WallCollisionRumble(float force)
    {
        // The rumble only happens when a file is assigned in the Inspector.
        if (wallImpactRumbleFile != null)
            StartRumble(wallImpactRumbleFile);
    }

    public void BallCollisionRumble(float force)
    {
        if (ballImpactRumbleFile != null)
            StartRumble(ballImpactRumbleFile);
    }
}
