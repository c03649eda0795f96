/*
 * Base asset for a game mode's client-side rules. OnInit stores the level and special-rules
 * managers for subclasses, and each subclass must implement the spawn, start, activation, tick,
 * end and time-out hooks. Subclasses that override OnInit must call the base to keep those
 * references.
 */
using UnityEngine;

namespace DralaLio.SpecialRules
{
    [CreateAssetMenu(fileName = "SpecialRulesData_Client", menuName = "DralaLio/Game/SpecialRulesData_Client")]
    public abstract class SpecialRulesData_Client : ScriptableObject
    {
        protected LevelManagerClient levelManager;
        protected SpecialRulesManager_Client specialRulesManager;

        public virtual void OnInit(SpecialRulesManager_Client specialRulesManager, LevelManagerClient levelManager)
        {
            this.levelManager = levelManager;
            this.specialRulesManager = specialRulesManager;
            
        }
        public abstract void OnSpawnCompleted();
        public abstract void OnStart();
        public abstract void OnPlayerActivated();
        public abstract void OnTick();
        public abstract void OnEnd();
        public abstract void OnTimeOut();
    }
}
