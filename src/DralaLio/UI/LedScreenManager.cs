/*
 * Switches the arena's LED canvases between the logo, a countdown, random-rule presentations, a
 * score panel and the winner icons, in response to client events and direct calls. Each random
 * rule destroys the previous presentation and instantiates its prefab under the main display
 * canvas. Extra time and rainbow ball then wait for that prefab's DisplayCoroutine before
 * returning to the countdown or the logo. randomRuleCoroutine and rulePresentation are shared by
 * the rule methods and the winners event, which stops the sequence and hides the presentation.
 * StartCountDown runs its own frame-by-frame countdown on CountdownText, separate from the
 * UICountDown component.
 */
using UnityEngine;
using TMPro;
using MoreMountains.Tools;
using System.Collections;
using DralaLio.RandomRules;
using System.Collections.Generic;
using UnityEngine.UI;
using DralaLio.Modifiers;
using DG.Tweening;

namespace DralaLio.UI
{
    /// <summary>
    /// This class manages the LED display and change its state based on the game's interactions.
    /// Ex: Main display canvas will show a ready state, a countdown and winner's icon. 
    /// </summary>
    public class LedScreenManager : SingletonMB<LedScreenManager>, MMEventListener<DralaLioClientEvent>
    {
        public Canvas mainDisplayCanvas;
        public Canvas wallDisplayCanvas;
        public UICountDown CountdownCanvas;
        public TextMeshProUGUI CountdownText;

        /// <summary>
        /// Handle of the CountDown coroutine, or null once it finishes. StartCountDown stops it
        /// before starting a new one.
        /// </summary>
        public Coroutine countDownCoroutine;
        public GameObject dralaLioLogo;
        public GameObject winnerCanvas;
        public Image soloWinnerIcon;
        public Image teamWinnerIconLeft;
        public Image teamWinnerIconRight;

        public ScorePanelManager scoreCanvas;

        public Tween tween;

        /// <summary>
        /// Handle of the running extra-time or rainbow-ball sequence, cleared when that sequence
        /// ends. Both GoldenGoalCoroutine and the winners event stop it.
        /// </summary>
        public Coroutine randomRuleCoroutine;
        public RandomRulePresentation rainbowBall;
        public RandomRulePresentation extraTime;
        public RandomRulePresentation goldenGoal;

        /// <summary>
        /// The one presentation instance under the main display. Each new rule destroys it before
        /// creating its own.
        /// </summary>
        public RandomRulePresentation rulePresentation;

        /// <summary>
        /// Set in Start. The StartingCountdownBegin branch of OnMMEvent reads it.
        /// </summary>
        private GameType gameType;

        private void Start()
        {
            gameType = GameType.Instance;
            List<RandomRuleData> randomRules = new List<RandomRuleData> ();
            List<ScriptableObject> modeRandomRules = gameType.gameModeData.randomRules;
            for(int i = 0; i < modeRandomRules.Count; i++)
            {
                // The cast throws InvalidCastException if any entry of the mode's randomRules is
                // not a RandomRuleData.
                randomRules.Add((RandomRuleData)modeRandomRules[i]);
            }
        }

        /// <summary>
        /// Shows the winner canvas with the given winner icon.
        /// </summary>
        /// <param name="winner">The icon of the winner.</param>
        public void ShowWinnerScreen(Sprite winner, Sprite secondWinner = null)
        {
            CountdownCanvas.gameObject.SetActive(false);
            dralaLioLogo.SetActive(false);
            winnerCanvas.SetActive(true);
            // With no second sprite, only the solo icon is shown and the team icons are left as
            // they were.
            if (secondWinner != null)
            {
                teamWinnerIconLeft.sprite = winner;
                teamWinnerIconRight.sprite = secondWinner;
                teamWinnerIconLeft.gameObject.SetActive(true);
                teamWinnerIconRight.gameObject.SetActive(true);
                return;
            }
            
            soloWinnerIcon.sprite = winner;
            soloWinnerIcon.gameObject.SetActive(true);
        }

        private void ShowScoreCanvas()
        {
            CountdownCanvas.gameObject.SetActive(false);
            dralaLioLogo.SetActive(false);
            winnerCanvas.SetActive(false);
            scoreCanvas.holder.SetActive(true);
        }

        public void PlayGoldenGoal()
        {
            // This is an ordinary method call and no coroutine starts. The golden-goal
            // presentation therefore stays on screen until another rule replaces it or the winners
            // event hides it.
            GoldenGoalCoroutine();
        }

        public void GoldenGoalCoroutine()
        {
            // A rule sequence still running would later deactivate rulePresentation, which by then
            // is the golden-goal instance. It is stopped first so that cannot happen.
            if(randomRuleCoroutine != null)
            {
                StopCoroutine(randomRuleCoroutine);
            }

            if(rulePresentation != null)
            {
                Destroy(rulePresentation.gameObject);
            }

            dralaLioLogo.SetActive(false);
            // Golden goal hides the whole countdown canvas. The other rules hide only the
            // countdown text.
            CountdownCanvas.gameObject.SetActive(false);

            Transform parent = mainDisplayCanvas.transform;

            rulePresentation = Instantiate(goldenGoal, parent);
        }

        public void PlayExtraTime()
        {
            randomRuleCoroutine = StartCoroutine(ExtraTimeCoroutine());
        }

        public IEnumerator ExtraTimeCoroutine()
        {
            dralaLioLogo.SetActive(false);
            CountdownText.gameObject.SetActive(false);
            Transform parent = mainDisplayCanvas.transform;

            if(rulePresentation != null)
            {
                Destroy(rulePresentation.gameObject);
            }
            rulePresentation = Instantiate(extraTime, parent);

            // The countdown comes back only after the presentation's own display coroutine has
            // finished.
            yield return StartCoroutine(rulePresentation.DisplayCoroutine());
            rulePresentation.gameObject.SetActive(false);
            // Extra time restarts the UICountDown at 10 and then shows the countdown text again.
            CountdownCanvas.SetDuration(10);
            CountdownCanvas.StartCountDown(false);
            ShowCountDown();

            randomRuleCoroutine = null;
        }


        public void PlayRainbowBall()
        {
            randomRuleCoroutine = StartCoroutine(RainbowBallCoroutine());
        }

        public IEnumerator RainbowBallCoroutine()
        {
            dralaLioLogo.SetActive(false);
            CountdownText.gameObject.SetActive(false);

            Transform parent = mainDisplayCanvas.transform;

            if(rulePresentation != null)
            {
                Destroy(rulePresentation.gameObject);
            }
            rulePresentation = Instantiate(rainbowBall, parent);

            yield return StartCoroutine(rulePresentation.DisplayCoroutine());
            rulePresentation.gameObject.SetActive(false);

            // The countdown text returns only while a UICountDown run exists and
            // GetCurrentDuration() is 30 or less. For example, 20 brings back the countdown, while
            // 45, or no run at all, brings back the logo.
            if ((CountdownCanvas.countDownCoroutine != null) && (CountdownCanvas.GetCurrentDuration() <=30))
            {
                ShowCountDown();
            }
            else
            {
                dralaLioLogo.SetActive(true);
            }

            randomRuleCoroutine = null;
        }
        
        public Coroutine StartCountDown(float duration)
        {
            // The text's DOTweenAnimation runs only during the countdown. CountDown disables it
            // again when the loop ends.
            CountdownText.GetComponent<DG.Tweening.DOTweenAnimation>().enabled = true;

            CountdownCanvas.gameObject.SetActive(true);
            // A restart stops the earlier run so two loops never write the text at once.
            if (countDownCoroutine != null)
            {
                StopCoroutine(countDownCoroutine);
            }
            // The handle is stored for later restarts and returned so a caller can yield on it.
            return countDownCoroutine = StartCoroutine(CountDown(duration));
        }

        IEnumerator CountDown(float duration)
        {
            float timeLeft = duration;

            while (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                if(timeLeft < 0)
                {
                    CountdownText.text = "GO";
                }
                else
                {
                    // Adding 1 before rounding down shows the remaining seconds rounded up: 2.3 s
                    // shows 3 and 0.4 s shows 1. GO appears only on the frame timeLeft drops below
                    // zero, and the loop then ends. A duration of 0 or less leaves the text
                    // unchanged.
                    CountdownText.text = Mathf.FloorToInt(timeLeft + 1).ToString();
                }

                yield return null;
            }

            CountdownText.GetComponent<DG.Tweening.DOTweenAnimation>().enabled = false;

            countDownCoroutine = null;
        }

        public void ShowCountDown()
        {
            dralaLioLogo.SetActive(false);
            CountdownText.gameObject.SetActive(true);
        }

        public void ShowWinnerScreen(List<PlayerClient> players)
        {
            // Two or more winners show the first two icons as a team pair. An empty list changes
            // nothing.
            if (players.Count >= 2)
            {
                ShowWinnerScreen(players[0].SetupData.Icon, players[1].SetupData.Icon);
                return;
            }
            if(players.Count == 1)
            {
                ShowWinnerScreen(players[0].SetupData.Icon);
            }
        }


        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.StartingCountdownBegin:
                    // At the start, the countdown text is shown only for score-limited modes whose
                    // showTimerAt is 0 or below.
                    if(gameType.gameModeData.EndConditionHas(EndCondition.ScoreLimit) && 
                        gameType.gameModeData.showTimerAt <= 0)
                    {
                        ShowCountDown();
                    }
                    break;

                case DralaLioEventTypes.ShowCountDown:

                    if (GameType.Instance.modeData.type == GamePreset.Competition)
                    {
                        ShowScoreCanvas();
                    }
                    break;

                case DralaLioEventTypes.WinnersScreenShown:

                    // The as cast gives null when Objects[0] is not a List<PlayerClient>.
                    List<PlayerClient> winners  = dralaLioEvent.Objects[0] as List<PlayerClient>;
                    ShowWinnerScreen(winners);

                    // Stopping the rule sequence keeps it from bringing the logo or countdown back
                    // over the winner screen.
                    if(randomRuleCoroutine != null)
                    {
                        StopCoroutine(randomRuleCoroutine);
                    }

                    if(rulePresentation != null)
                    {
                        rulePresentation.gameObject.SetActive(false);
                    }
                    break;

            }
        }

        protected virtual void OnEnable()
        {
            // Events are received only while the component is enabled.
            this.MMEventStartListening<DralaLioClientEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<DralaLioClientEvent>();
        }
    }
}
