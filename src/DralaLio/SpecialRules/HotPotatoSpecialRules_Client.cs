/*
 * Client-side rules asset for the hot-potato mode; it drives the LED screen, countdown UI, FMOD
 * sounds and lightning and zap effects. OnInit stores the managers, creates the LED screen UI
 * under the main display canvas and grabs the countdown. It must therefore run before OnEnd,
 * OnSpawnCompleted, StartNewStrikeTimer or AddModifier use them. AddModifier and RemoveModifier
 * turn a player's static effect and looping sounds on and off; the two sounds AddModifier starts
 * as continuous are the ones RemoveModifier stops.
 */
using FMODUnity;
using DralaLio.Modifiers;
using DralaLio.UI;
using UnityEngine;

namespace DralaLio.SpecialRules
{
    [CreateAssetMenu(fileName = "HotPotatoSpecialRules_Client", menuName = "DralaLio/Game/HotPotatoSpecialRules_Client")]
    public class HotPotatoSpecialRules_Client : SpecialRulesData_Client
    {
        [EventRef] public string strikeSoundEvent = "";
        [EventRef] public string timerSoundEvent = "";
        public string passGlobalSoundParameter = "";

        public HotPotatoModifierData hotPotatoModifier;
        public HotPotatoPlayerModifierData hotPotatoPlayerModifier;

        public JinxedScreenUI ledScreenUIPrefab;
        private JinxedScreenUI ledScreenUI;
        private UICountDown countdownUI;
        public override void OnInit(SpecialRulesManager_Client specialRulesManager, LevelManagerClient levelManager)
        {
            base.OnInit(specialRulesManager, levelManager);
            
            ledScreenUI = Instantiate(ledScreenUIPrefab, LedScreenManager.Instance.mainDisplayCanvas.transform);
            countdownUI = UICountDown.Instance;
        }

        public override void OnStart()
        {
            // Puts the global pass parameter back to 0 when the mode starts.
            RuntimeManager.StudioSystem.setParameterByName(passGlobalSoundParameter, 0f);
            UIManager.Instance.hotPotato.gameObject.SetActive(true);
            LedScreenManager.Instance.ShowCountDown();
        }

        public override void OnTick()
        {
        }

        public override void OnPlayerActivated()
        {
        }

        public override void OnTimeOut()
        {
        }

        public override void OnEnd()
        {
            ledScreenUI.gameObject.SetActive(false);
        }

        public override void OnSpawnCompleted()
        {
            countdownUI.playSound = false;
        }

        public void StartNewStrikeTimer(float delayBetweenKills)
        {
            countdownUI.gameObject.SetActive(true);
            countdownUI.SetDuration(delayBetweenKills);
            countdownUI.StartCountDown(false);

            // Delay before the timer sound: a delay of 7 gives 3 s, and a delay of 12 gives 2 s,
            // because the absolute value is taken.
            float timeBeforeStart = Mathf.Abs(10f - delayBetweenKills);

            specialRulesManager.StartRunMethodInXSeconds(StartTimerSound, timeBeforeStart);
        }

        void StartTimerSound()
        {
            FxManagerClient.Instance.PlayTimer(timerSoundEvent);
        }
        
        public void StrikeAndDelayDeath(PlayerItemClient player)
        {
            FxManagerClient.Instance.PlaySound(strikeSoundEvent);
            GameObject prefab = GameType.Instance.gameGeneralData.lightningStrike;
            Vector3 position = player.transform.position;
            // Places the strike at a fixed height of 0.05 under the player; LightningFollow then
            // gets the player's transform as its target.
            position.y = 0.05f;
            Instantiate(prefab, position, Quaternion.identity).GetComponent<LightningFollow>().target = player.transform;
        }

        public void HandleToClosestPlayer(Vector3 previousPos, Transform closest)
        {
            // Midpoint of the two positions; for example, (0,0,0) and (4,0,2) give (2,0,1).
            Vector3 position = previousPos + (closest.position - previousPos) / 2;

            Instantiate(GameType.Instance.gameGeneralData.staticZap, position, Quaternion.identity).GetComponent<StaticZap>().SetOriginAndTarget(previousPos,closest);
        }
        
        public void AddModifier(PlayerItemClient playerItem)
        {
            // The LED screen and the hot-potato UI both show this player's icon.
            ledScreenUI.SetIcon(playerItem.Player.SetupData.Icon);
            UIManager.Instance.hotPotato.UpdateIcon(playerItem.Player.SetupData.Icon);
            playerItem.PlayerFXManager.ActivateStatic();
            playerItem.PlayerSoundManager.PlaySound(hotPotatoPlayerModifier.passThePotatoSoundEvent);
            playerItem.PlayerSoundManager.PlayContiniousSound(hotPotatoPlayerModifier.hotPotatoSoundEvent);
            playerItem.PlayerSoundManager.PlayContiniousSound(hotPotatoPlayerModifier.randomSparkSoundEvent);
        }

        public void RemoveModifier(PlayerItemClient playerItem)
        {
            playerItem.PlayerFXManager.DeactivateStatic();
            playerItem.PlayerSoundManager.StopContiniousSound(hotPotatoPlayerModifier.hotPotatoSoundEvent);
            playerItem.PlayerSoundManager.StopContiniousSound(hotPotatoPlayerModifier.randomSparkSoundEvent);
        }

        public void ShowGhost(PlayerClient player)
        {
            // Looks up the ghost in the scene on every call.
            FindObjectOfType<JinxGhostClient>().Show(player);
        }

        public void HideGhost()
        {
            FindObjectOfType<JinxGhostClient>().Hide();
        }
    }
}
