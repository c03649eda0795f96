/*
 * Shows and runs the match timer. On InitLevel it reads the game duration and draws the starting
 * value if the mode ends when time runs out, and otherwise hides itself. On StartGame it launches
 * the CountDown coroutine. Each frame that coroutine lowers the remaining time, turns the clock
 * red with a warning sound under ten seconds, asks the LED screen to show the timer once enough
 * time has passed, and redraws through UpdateClock. UpdateClock pulses the scale whenever the
 * shown second changes. At the end, the flag given to StartCountDown decides whether TimerEnded or
 * CountdownEnded is raised.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace DralaLio.UI
{
    public class UICountDown : SingletonMB<UICountDown>, MMEventListener<DralaLioClientEvent>
    {
        public TextMeshProUGUI clock;
        public Image background;

        /// <summary>
        /// Handle of the running CountDown; StartCountDown uses it to stop a previous run before
        /// starting another.
        /// </summary>
        public Coroutine countDownCoroutine;
        float duration;
        /// <summary>
        /// Seconds left in the current run, written every frame by CountDown and read by
        /// StartTweenScale and GetCurrentDuration.
        /// </summary>
        float currentDuration;

        public bool displayInMinutes;
        float minutes;
        float seconds;
        /// <summary>
        /// Last whole number drawn, so UpdateClock can tell when the displayed second changes.
        /// </summary>
        float lastSecond;

        public Color BaseColor;
        public Color EndColor;

        public bool pulse;
        public float minPulseSize;
        public float maxPulseSize;
        public DOTweenAnimation animator;
        public Tween tweenPulse;

        protected override void Initialize()
        {
            // The clock's color at this point becomes the normal color, restored whenever more
            // than ten seconds remain, and it replaces any value set on the field.
            BaseColor = clock.color;
            animator = GetComponent<DOTweenAnimation>();
        }

        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.InitLevel:
                    if (SingletonMB<GameType>.Instance.gameModeData.EndConditionHas(EndCondition.TimeRunsOut))
                    {
                        duration = SingletonMB<GameType>.Instance.gameModeData.gameDuration;
                        // Drawing the full duration now shows the starting time before StartGame
                        // begins the count.
                        UpdateClock(duration);
                    }
                    else
                    {
                        // Deactivating fires OnDisable, which stops listening, so this instance
                        // will not receive StartGame afterwards.
                        gameObject.SetActive(false);
                    }
                    break;

                case DralaLioEventTypes.StartGame:
                    if (SingletonMB<GameType>.Instance.gameModeData.EndConditionHas(EndCondition.TimeRunsOut))
                    {
                        StartCountDown();
                    }
                    break;
            }
        }

        public bool playSound = true;
        [EventRef]
        public string countdownNearEndSoundEvent = "";
        public Coroutine StartCountDown(bool endcondition = true)
        {
            if(countDownCoroutine != null)
                StopCoroutine(countDownCoroutine);
            // A restart always begins again from the full duration, because CountDown copies
            // duration into its local timer when it starts. The returned Coroutine lets a caller
            // yield until the count finishes.
            return countDownCoroutine = StartCoroutine(CountDown(endcondition));
        }

        IEnumerator CountDown(bool endcondition)
        {
            // In the BlackWhite multiplayer mode, the FMOD parameter timeUntilExplosion follows
            // the remaining time every frame.
            bool isJinxed =
                    SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode ==
                    MultiplayerGameMode.BlackWhite;
            
            // Starting lastSecond at -10 makes the first shown value count as a new second, so it
            // triggers a pulse.
            lastSecond = -10;
            var timeLeft = duration;
            currentDuration = timeLeft;
            var hasBlinked = false;
            while (timeLeft > 0)
            {
                // Update fmod event for timerJinxed here
                if (isJinxed)
                {
                    RuntimeManager.StudioSystem.setParameterByName("timeUntilExplosion" , timeLeft);
                }

                // hasBlinked makes the red colour and warning sound happen once on crossing 10
                // seconds, not every frame. If timeLeft rises above 10 again, the flag resets and
                // they can repeat.
                if (timeLeft <= 10 && !hasBlinked)
                {
                    clock.color = Color.red;
                    if (playSound)
                    {
                        LevelManagerClient.Instance.GetComponent<SoundPlayer>()
                            .PlayTimer(countdownNearEndSoundEvent);
                    }
                    hasBlinked = true;
                }
                else if (timeLeft > 10)
                {
                    clock.color = BaseColor;
                    hasBlinked = false;
                }

                // Subtracting frame time usually takes timeLeft slightly below zero on the last
                // frame, and the loop exits after that frame's redraw.
                timeLeft -= Time.deltaTime;
                currentDuration = timeLeft;
                
                // Example: with duration 120 and showTimerAt 30, the LED screen is asked to show
                // the countdown once timeLeft reaches 90. This only happens while the clock is
                // hidden and no random rule coroutine is running on the LED screen.
                if (!clock.gameObject.activeInHierarchy && timeLeft <= duration - SingletonMB<GameType>.Instance.gameModeData.showTimerAt && SingletonMB<LedScreenManager>.Instance.randomRuleCoroutine == null)
                {
                    SingletonMB<LedScreenManager>.Instance.ShowCountDown();
                }
                
                UpdateClock(timeLeft);
                yield return null;
            }

            // With endcondition true, the end is reported as the client TimerEnded event;
            // otherwise it is reported as CountdownEnded through DralaLioEvent.
            if (endcondition)
            {
                DralaLioClientEvent.Trigger(DralaLioEventTypes.TimerEnded);
            }
            else
            {
                DralaLioEvent.Trigger(DralaLioEventTypes.CountdownEnded);
            }

            // The handle is cleared only on a natural finish; a run stopped by StartCountDown is
            // replaced by the new handle instead.
            countDownCoroutine = null;
        }

        private void StartTweenScale()
        {
            if (tweenPulse != null && tweenPulse.IsActive())
            {
                tweenPulse.Kill();
                tweenPulse = null;
            }
            
            // Scale grows linearly from minPulseSize to maxPulseSize as elapsed time approaches
            // duration minus ten. Example: min 1, max 1.5, duration 70 and 40 seconds left give
            // 0.5 * (30 / 60) + 1 = 1.25.
            float pulseScale = (maxPulseSize - minPulseSize) * ((duration - currentDuration)/(duration - 10)) + minPulseSize;
        
            if (currentDuration <= 10)
            {
                pulseScale = maxPulseSize;
            }

            transform.localScale = Vector3.one * pulseScale;       
            // The object jumps to pulseScale and eases back to unit scale over one second, so each
            // new second shows as a pop.
            tweenPulse = transform.DOScale( 1, 1 ).SetEase(Ease.OutExpo);
        }
        
        public void SetDuration(float duration)
        {
            this.duration = duration;
        }

        public float GetDuration()
        {
            return duration;
        }

        public float GetCurrentDuration()
        {
            return currentDuration;
        }
        
        void UpdateClock(float time)
        {
            if (displayInMinutes)
            {
                // Example: 75.4 seconds gives minutes 1 and seconds 15, shown as 1:15, while 65
                // gives 1:05 through the zero-padding branch. At zero or below, the text is left
                // as it was.
                minutes = Mathf.FloorToInt(time / 60F);
                seconds = Mathf.FloorToInt(time % 60F);

                if (time > 0)
                {
                    if (seconds < 10)
                    {
                        clock.text = minutes + ":0" + seconds;
                    }
                    else
                    {
                        clock.text = minutes+":"+seconds;
                    }
                }
            }
            else
            {
                // Adding one before flooring rounds up, so 9.3 shows 10 and 0.2 shows 1. Zero
                // appears only after time drops below zero.
                seconds = Mathf.FloorToInt(time + 1);
                if (seconds != lastSecond)
                    clock.text = seconds.ToString();
            }

            // A change in the whole second starts a pulse in both display modes.
            if (lastSecond != seconds)
            {
                StartTweenScale();
            }
            lastSecond = seconds;

            // In Negative game mode, the FMOD parameter also tracks the time passed here,
            // including the initial draw from InitLevel.
            if (SingletonMB<GameType>.Instance.gameModeData.gameMode == GameMode.Negative)
            {
                RuntimeManager.StudioSystem.setParameterByName("timeUntilExplosion" , time);
            }
        }
        
        protected virtual void OnEnable()
        {
            this.MMEventStartListening();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening();
        }

      
    }
}
