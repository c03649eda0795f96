/*
 * Draws a dashed line from the player to a nearby target, which can be a ball, another player or a
 * pickable depending on the game mode, and styles the line by distance. Init sets the tracking
 * flags for the mode and the line colors; the line stays hidden until an OnPlayerSpawned event
 * sets active. Each Update refreshes the candidate list at most every 0.1 s, takes the nearest
 * candidate within ballDetectionRange, and turns the distance into a 0..1 closeness value. That
 * value drives alpha, thickness, dash spacing and style, and the line pulses when the target is
 * within kick distance and in front of the player model. TutoFightStart switches tracking to
 * players.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using DralaLio;
using Shapes;
using UnityEngine;

namespace DralaLio.PlayerComponents
{
    public class PlayerTargetIndicator : MonoBehaviour, MMEventListener<DralaLioClientEvent>
    {
        [SerializeField] private bool fixedTarget = true;
        [SerializeField] private Transform targetBall;
        [SerializeField] private Shapes.Line _line;

        /// <summary>
        /// Init overwrites this for every mode that sets it; the inspector value only survives for
        /// Split and Royality.
        /// </summary>
        [SerializeField] private float ballDetectionRange = 20f;

        [SerializeField] private float lineHeight;
        [SerializeField] private float lineWidth;
        [SerializeField] private float pulseLineWidth;
        /// <summary>
        /// The fraction by which the far end of the line is blended from the ring color toward
        /// white.
        /// </summary>
        [SerializeField] private float endWhitelerp = 0.4f;
        /// <summary>
        /// The distance at which closeness reaches 1, which makes the line fully kick-ready.
        /// </summary>
        [SerializeField] private float minKickDistance;
        [SerializeField] public float dashedLineSpeed;
        [SerializeField] public float minAlpha;
        [SerializeField] public float maxAlpha;
        [SerializeField] public float minSpacing;
        [SerializeField] public float maxSpacing;
        /// <summary>
        /// The full cone, in degrees, in front of the model. 130 allows targets up to 65 degrees to
        /// either side.
        /// </summary>
        [SerializeField] private float kickAngle = 130f;


        private PlayerItemClient _playerItem;
        [SerializeField] private LayerMask ballLayer;

        [SerializeField] private AnimationCurve alphaCurve;
        [SerializeField] private AnimationCurve thicknessCurve;
        [SerializeField] private AnimationCurve spacingCurve;

        /// <summary>
        /// Latches once the kick range is entered, so the pulse fires once per entry rather than
        /// every frame.
        /// </summary>
        private bool gotInKickRange;
        [SerializeField] private bool trackPlayers;
        [SerializeField] private bool trackBalls;
        [SerializeField] private bool trackOnlyOwnColor;
        [SerializeField] private bool trackPickable;
        [SerializeField] private UI.KickButton kickReminderButton;
        
        [SerializeField] private bool active=false;
        [SerializeField] private bool inTutorial = false;

        private List<GameObject> trackedBalls;

        /// <summary>
        /// The Time.time of the last candidate refresh, used to throttle UpdateTrackBalls.
        /// </summary>
        private float lastUpdated = 0f;
        /// <summary>
        /// How far each end of the line is pulled in along its own direction, so it does not touch
        /// the player or the target.
        /// </summary>
        [SerializeField] private float offset;

        public void Init(PlayerItemClient playerItem)
        {
            // Always starts inactive; only OnPlayerSpawned turns it on.
            active = false;
            inTutorial = false;
            // Modes only change the flags they name, and the rest keep their inspector values. For
            // example, Duel and Bicolor leave trackPlayers as set in the inspector.
            switch (SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode)
            {
                case MultiplayerGameMode.Tutorial:
                    
                    trackOnlyOwnColor = true;
                    ballDetectionRange = 30f;
                    trackPlayers = false;
                    trackBalls = true;
                    inTutorial = true;
                    break;
                
                case MultiplayerGameMode.BallsInTarget:
                    
                    trackOnlyOwnColor = true;
                    ballDetectionRange = 15f;
                    trackPlayers = false;
                    trackBalls = true;
                    break;
                
                case MultiplayerGameMode.Duel:
                    
                    trackOnlyOwnColor = false;
                    trackBalls = true;
                    ballDetectionRange = 15f;
                    break;
                
                case MultiplayerGameMode.Bicolor:
                    
                    trackOnlyOwnColor = false;
                    trackBalls = true;
                    ballDetectionRange = 15f;
                    break;
                
                
                case MultiplayerGameMode.NoColorMatch:
                    
                    trackPlayers = true;
                    trackOnlyOwnColor = false;
                    trackBalls = true;
                    ballDetectionRange = 15f;
                    break;
                
                case MultiplayerGameMode.Split:
                case MultiplayerGameMode.Royality:
                    
                    // These modes stay inactive here; Royality is also refused at
                    // OnPlayerSpawned.
                    active = false;
                    break;
                // Only the range and pickable tracking are set here; the ball, player and color
                // flags keep their current values.
                case MultiplayerGameMode.ChooseYourColor:
                    
                    ballDetectionRange = 30f;
                    trackPickable = true;
                    break;
                
            }
            // This replaces any Line assigned in the inspector with the one on this object.
            _line = GetComponent<Line>();
            _playerItem = playerItem;
            var color = _playerItem.Player.SetupData.colorPalette.ringColor;
            // SetColors puts its first argument on ColorEnd. Update places the line's End at the
            // player, so the ring color sits at the player and the whiter color sits at the
            // target.
            SetColors(color, Color.Lerp(color,Color.white,endWhitelerp));
        }

        /// <summary>
        /// Builds a new list on every call, empty but never null. With getOnlyOwnColor, only balls
        /// whose BallOwner reports this player's Id are kept, and balls with no BallOwner are
        /// skipped. Every other player is added, but never this one, and every pickable is added
        /// when asked.
        /// </summary>
        private List<GameObject> GetAllBallsAndPlayerAndPickables(bool getPlayers=true, bool getBalls=true,
                                                          bool getOnlyOwnColor=true, bool getPickable=false)
        {
            List<GameObject> foundBalls = new List<GameObject>();
            if (getBalls)
            {
                foreach (var ball in SingletonMB<LevelManagerClient>.Instance.Balls.Values)
                {
                    if((getOnlyOwnColor && ball.BallOwner != null && ball.BallOwner.GetOwner() == _playerItem.Id ) || !getOnlyOwnColor)
                        foundBalls.Add((ball.gameObject));
                }
            }

            if (getPlayers)
            {
                var playerItems = SingletonMB<LevelManagerClient>.Instance.PlayersItem;
                for (int i = 0; i < playerItems.Count; i++)
                {
                    if(_playerItem != playerItems[i])
                        foundBalls.Add(playerItems[i].gameObject);
                }
            }

            
            if (getPickable)
            {
                foreach (var pickable in SingletonMB<LevelManagerClient>.Instance.Pickables.Values)
                {
                    foundBalls.Add(pickable.gameObject);
                }
            }
            
            return foundBalls;
        }
        
        private void UpdateTrackBalls()
        {
            // Between refreshes the cached list is reused as it is, so FindClosestBall can see
            // objects captured up to 0.1 s earlier.
            if (Time.time > this.lastUpdated + 0.1)
            {
                this.trackedBalls = GetAllBallsAndPlayerAndPickables(this.trackPlayers,this.trackBalls,
                                                                this.trackOnlyOwnColor,this.trackPickable);
                this.lastUpdated = Time.time;
            }
        }
        
        private void FindClosestBall()
        {
            UpdateTrackBalls();
            if (trackedBalls == null || trackedBalls.Count == 0)
                return;

            // Candidates are ranked by squared distance, which keeps the same order as plain
            // distance without a square root.
            var sortedByClosest = trackedBalls.OrderBy(b => (b.transform.position - _playerItem.transform.position).sqrMagnitude).ToArray();

            if (sortedByClosest.Count() == 0)
                return;

            var closestBall = sortedByClosest[0];
            var distance = (closestBall.transform.position - transform.position).magnitude;
            // A candidate within 0.05 units counts as this object and the next one is taken, with
            // its own distance for the range check below.
            if (distance < 0.05)
            {
                if (sortedByClosest.Length <= 1)
                    return;
                closestBall = sortedByClosest[1];
                distance = (closestBall.transform.position - transform.position).magnitude;
            }
            
            // A candidate out of range clears the target and hides the line; one in range only
            // sets targetBall and leaves enabling the line to Update.
            if (distance > ballDetectionRange)
            {
                targetBall = null;
                _line.enabled = false;
                return;
            }

            targetBall = closestBall.transform;
        }

        public void SetColors(Color start, Color end)
        {
            _line.ColorEnd = start;
            _line.ColorStart = end;
        }

        private void DropFadingLineTo(Transform oldTarget)
        {
        }

        private void Update()
        {
            var start = Vector3.zero;
            start.y -= lineHeight;
            // The Line is fetched again here because Update can run before Init has assigned it.
            if (_line == null)
            {
                _line = GetComponent<Line>();
            }

            if (_line == null)
                return;
            
            // While inactive the line stays off and no targeting work is done.
            if (!active)
            {
                _line.enabled = false;
                return;
            }
            _line.enabled = true;

            // A released ball goes back to the pool inactive: it is no longer a target.
            if (targetBall != null && !targetBall.gameObject.activeInHierarchy)
            {
                targetBall = null;
            }

            // A search only happens when there is no target, so with fixedTarget a found target is
            // kept until it goes away.
            if (targetBall == null)
            {
                FindClosestBall();
                if (targetBall == null)
                {
                    _line.enabled = false;
                }
                else
                {
                    _line.enabled = true;
                }
            }

            // With a fixed target the first found target is kept until it is destroyed or released; otherwise
            // the nearest is re-picked each frame.
            if (!fixedTarget)
            {
                int preInstanceId = -1;
                Transform preTargetBall = null;
                if (targetBall != null)
                {
                    preTargetBall = targetBall;
                    preInstanceId = targetBall.GetInstanceID();
                }

                FindClosestBall();

                int instanceId = -1;
                if (targetBall != null)
                {
                    instanceId = targetBall.GetInstanceID();
                }

                // -1 marks that there was no target before or after the search. DropFadingLineTo
                // is called only when one existing target is replaced by a different one.
                if (preInstanceId != -1 && instanceId != -1 && preInstanceId != instanceId)
                {
                    DropFadingLineTo(preTargetBall);
                }
            }

            Vector3 end = Vector3.zero;
            if (targetBall != null)
            {
                // Target point is the world offset from this object, whatever the target's own
                // rotation or scale; with no target it stays at the origin.
                end = targetBall.position - transform.position;
            }

            // Both ends are lowered by the same lineHeight, so the length equals the distance to
            // the target. With no target, end equals start and the length is 0.
            end.y -= lineHeight;
            // When end equals start, normalized returns a zero vector, so the offset has no
            // effect.
            var direction = (end - start).normalized;
            _line.Start = end - direction*offset;
            _line.End = start + direction*offset;
            _line.DashOffset += Time.deltaTime * dashedLineSpeed;
            // Closeness is 1 at or below minKickDistance and 0 at or beyond ballDetectionRange.
            // For example, with min 2 and range 15, a distance of 8.5 gives (8.5-2)/13 = 0.5, so
            // the value is 0.5. A distance of 2.26 or less reaches the 0.98 kick threshold.
            var lerp = ((end - start).magnitude - minKickDistance) / (ballDetectionRange - minKickDistance);
            lerp = Mathf.Clamp01(lerp);
            lerp = 1 - lerp;

            // A missing target counts as not kickable, so the zero-length no-target case never
            // triggers the pulse.
            var validTarget = CanKick(targetBall);
            
            if (lerp >= 0.98 && !gotInKickRange && validTarget)
            {
                gotInKickRange = true;
                PulseLine();
            }

            if (gotInKickRange)
            {
                // The reminder button is only asked to hide here; KickButton applies its own delay
                // before actually hiding.
                if (lerp < 0.98 || !validTarget)
                {
                    if (inTutorial && kickReminderButton != null)
                    {
                        kickReminderButton.HideKickButton();
                    }
                    gotInKickRange = false;
                }
            }

            var endAlphaColor = _line.ColorEnd;
            endAlphaColor.a = Mathf.Lerp(minAlpha, maxAlpha, lerp);
            
            var startAlphaColor = _line.ColorStart;
            startAlphaColor.a = Mathf.Lerp(minAlpha, maxAlpha, lerp);
            // When the target is kickable the line turns fully opaque with solid dashes. Thickness
            // is not set here, so the pulse tween from PulseLine can run.
            if (lerp >= 0.98 && validTarget)
            {
                startAlphaColor.a = 1;
                endAlphaColor.a = 1;
                _line.DashType = DashType.Basic;
            }
            else
            {
                _line.DashType = DashType.Rounded;
                _line.Thickness = Mathf.Lerp(0, lineWidth,
                    thicknessCurve.Evaluate(lerp));
            }

            // Spacing goes from maxSpacing when far to minSpacing when close, shaped by
            // spacingCurve.
            var spacing = Mathf.Lerp(maxSpacing, minSpacing, spacingCurve.Evaluate(lerp));
            _line.ColorStart = startAlphaColor;
            _line.ColorEnd = endAlphaColor;
            _line.DashSpacing = spacing;

        }

        public void PulseLine()
        {
            if (inTutorial && kickReminderButton != null)
            {
                kickReminderButton.ShowKickButton();
            }

            // The line jumps to the pulse width and then tweens back to lineWidth over 0.2 s.
            _line.Thickness = pulseLineWidth;
            DG.Tweening.DOTween.To(() => _line.Thickness, x => _line.Thickness = x, lineWidth, .2f);
        }

        private bool CanKick(Transform target)
        {
            if (target == null)
            {
                return false;
            }
            // Compares the direction to the target with the model's forward axis. With kickAngle
            // 130, a target 70 degrees off forward fails and one 60 degrees off passes.
            var dirToTarget = (target.position - transform.position).normalized;
            var aimDirection = _playerItem.model.transform.forward;
           var angleToTarget = Vector3.SignedAngle(dirToTarget, aimDirection, Vector3.up); 
           return (Mathf.Abs(angleToTarget) < kickAngle/2f);
        }

        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                
                    case DralaLioEventTypes.OnPlayerSpawned:  //called when a player is spawned
                        // Unity's GetInt returns 0 when the key is absent, so an unset option also
                        // turns the indicator on. Any other stored value leaves active unchanged.
                        // The event is not checked against this player, so any player's spawn
                        // activates it.
                        var targetIndicatorOptionValue  = PlayerPrefs.GetInt("TargetIndicator");
                        // Royality returns before active can be set, so the indicator stays off in
                        // that mode.
                        if (SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.Royality)
                        {
                            return;
                        }
                       
                        if (targetIndicatorOptionValue == 1 || targetIndicatorOptionValue == 0)
                        {
                            active = true;
                        }
                        break;
                    case DralaLioEventTypes.TutoFightStart:
                        // The tutorial fight switches tracking from balls to other players.
                        trackBalls = false;
                        trackOnlyOwnColor = false;
                        trackPlayers = true;
                        break;
                
            }
        }
        
        protected virtual void OnEnable()
        {
            // Listening is tied to the enabled state, so events raised while this component is
            // disabled are not received.
            this.MMEventStartListening();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening();
        }
    }
}
