/*
 * Holds the client-side special rules set up for the current game mode and forwards game lifecycle
 * events to each of them, in list order. CallOnInit must run before any other method that reads
 * the rule list, since the list is only created there. It copies the mode's rules into the list
 * and initialises each one with this manager and the level manager. Later callbacks come from
 * OnMMEvent while the component is enabled. Rules can also use the coroutine helpers here to
 * schedule repeated or delayed work on this MonoBehaviour.
 */
namespace DralaLio.SpecialRules
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using MoreMountains.Tools;
    using UnityEngine;

    public class SpecialRulesManager_Client : SingletonMB<SpecialRulesManager_Client>, MMEventListener<DralaLioClientEvent>
    {
        private LevelManagerClient levelManager;

        /// <summary>
        /// Rules in the order the game mode lists them; every Call method and TryGetDataFromType
        /// walk them in this order.
        /// </summary>
        private List<SpecialRulesData_Client> datas;

        public void CallOnInit(LevelManagerClient levelManager)
        {
            this.levelManager = levelManager;
            this.datas = new List<SpecialRulesData_Client>();

            var configuredRules = levelManager.GameModeData.specialRulesClient;
            for (int i = 0; i < configuredRules.Count; i++)
            {
                // Every entry is cast before any rule's OnInit runs. An entry of another type
                // throws InvalidCastException here, so no rule gets initialised at all.
                this.datas.Add((SpecialRulesData_Client)configuredRules[i]);
            }

            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnInit(this, levelManager);
            }
        }

        public void CallOnStart()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnStart();
            }
        }

        public void CallOnPlayerActiated()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnPlayerActivated();
            }
        }

        public void CallOnSpawnCompleted()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnSpawnCompleted();
            }
        }

        public void CallOnTimeOut()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnTimeOut();
            }
        }

        public void CallOnTick()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnTick();
            }
        }

        public void CallOnEnd()
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                this.datas[i].OnEnd();
            }
        }

        /// <summary>
        /// Return to parent the SpecialRuleData corresponding to the type given
        /// </summary>
        /// <returns> True is data was found </returns>
        public bool TryGetDataFromType(Type type, out SpecialRulesData_Client specialRulesData)
        {
            for (int i = 0; i < this.datas.Count; i++)
            {
                // Matches the exact runtime type only, so a rule that derives from the requested
                // type is not returned. If several rules share a type, the first in list order
                // wins.
                if (this.datas[i].GetType().Equals(type))
                {
                    specialRulesData = this.datas[i];
                    return true;
                }
            }

            specialRulesData = null;
            return false;
        }

        public void StartRunMethodEveryXSeconds(Action method, float delayBetweenRun)
        {
            StartCoroutine(RunMethodEveryXSeconds(method, delayBetweenRun));
        }

        /// <summary>
        /// Runs until the coroutine is stopped or this object is deactivated or destroyed. The
        /// first call comes after one full delay, not at once. WaitForSeconds uses scaled time, so
        /// the interval stretches when Time.timeScale drops and never elapses while it is 0.
        /// </summary>
        private IEnumerator RunMethodEveryXSeconds(Action method, float delayBetweenRun)
        {
            while (true)
            {
                yield return new WaitForSeconds(delayBetweenRun);
                method();
            }
        }
        
        public void StartRunMethodInXSeconds(Action method, float delay)
        {
            StartCoroutine(RunMethodInXSeconds(method, delay));
        }

        private IEnumerator RunMethodInXSeconds(Action method, float delay)
        {
            yield return new WaitForSeconds(delay);
            method();
        }

        /// <summary>
        /// Returns the Coroutine handle so a rule can later stop it with StopCoroutine on this same
        /// manager.
        /// </summary>
        public Coroutine StartSpecialCoroutine(IEnumerator myCoroutine)
        {
            return StartCoroutine(myCoroutine);
        }

        #region Events MMEventListener

        public virtual void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            // InitLevel drives OnSpawnCompleted, not OnInit, which only comes from CallOnInit.
            // Event types not listed here are ignored.
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.StartGame:
                    CallOnStart();
                    break;
                case DralaLioEventTypes.InitLevel:
                    CallOnSpawnCompleted();
                    break;
                // A player's spawn maps to OnPlayerActivated. Tick callbacks are not driven
                // by events here.
                case DralaLioEventTypes.OnPlayerSpawned:
                    CallOnPlayerActiated();
                    break;
                case DralaLioEventTypes.TimerEnded:
                    CallOnTimeOut();
                    break;
                case DralaLioEventTypes.MatchOver:
                    CallOnEnd();
                    break;
            }
        }

        /// <summary>
        /// Events raised while this component is disabled never reach the rules.
        /// </summary>
        protected virtual void OnEnable()
        {
            this.MMEventStartListening<DralaLioClientEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<DralaLioClientEvent>();
        }

        #endregion
    }
}
