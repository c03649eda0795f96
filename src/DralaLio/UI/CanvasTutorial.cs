/*
 * Reveals three tutorial hints one after another once the starting countdown begins, and hides all
 * of them when fighting starts. A StartingCountdownBegin client event, received while the
 * component is enabled, starts the ShowTips coroutine. ShowTips plays the aim reveal first, then
 * the roll reveal, then the kick reveal. StartFighting stops that coroutine before it plays the
 * three hide sequences, so no reveal can play after the hides.
 */
using System.Collections;
using BrunoMikoski.AnimationSequencer;
using I2.Loc;
using MoreMountains.Tools;
using UnityEngine;
using DralaLio.RandomRules;
using DG.Tweening;

namespace DralaLio.UI
{
    public class CanvasTutorial : SingletonMB<CanvasTutorial>, MMEventListener<DralaLioClientEvent>
    {
        public Localize rollText;
        public AnimationSequencerController rollHide;
        public AnimationSequencerController rollReveal;

        public Localize kickText;
        public AnimationSequencerController kickHide;
        public AnimationSequencerController kickReveal;

        public Localize andNowText;
        public AnimationSequencerController aimHide;
        public AnimationSequencerController aimReveal;

        public float timeBetweenReveals = 5;

        /// <summary>
        /// Handle of the running ShowTips coroutine, or null when none runs. ShowTips clears it
        /// when it finishes and StopShowTipCoroutine clears it when it stops it.
        /// </summary>
        private Coroutine showTipCoroutine;

        public void StartFighting()
        {
            StopShowTipCoroutine();


            rollHide.Play();
            kickHide.Play();
            aimHide.Play();
        }

        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.StartingCountdownBegin:
                    // A second countdown event stops the earlier coroutine before its handle is
                    // replaced.
                    StopShowTipCoroutine();
                    showTipCoroutine = StartCoroutine(ShowTips());
                    break;

            }
        }

        public IEnumerator ShowTips()
        {
            // With the default timeBetweenReveals of 5, aim appears 2.5 s after the event, roll at
            // 7.5 s and kick at 12.5 s.
            yield return new WaitForSeconds(timeBetweenReveals / 2);
            aimReveal.Play();
            yield return new WaitForSeconds(timeBetweenReveals);
            rollReveal.Play();
            yield return new WaitForSeconds(timeBetweenReveals);
            kickReveal.Play();
            showTipCoroutine = null;
        }

        public void StopShowTipCoroutine()
        {
            if(showTipCoroutine != null)
            {
                StopCoroutine(showTipCoroutine);
                showTipCoroutine = null;
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<DralaLioClientEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<DralaLioClientEvent>();
        }
    }
}
