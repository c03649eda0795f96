// The start (the engine's part) for the scoreboard, vote and special rules: the hot potato mode in the modes the menus hand on, its prefabs, and a level scene under each mode's name.
using System;
using DralaLio.SpecialRules;
using DralaLio.UI;
using UnityEngine;

namespace Example
{
    public static class ScoreRules
    {
        // Set before the level is built (`--hotpotato`): the match starts in the hot potato mode.
        public static bool StartInHotPotato;

        // After the lobby: the hot potato mode (BlackWhite, with its client rules) is the last mode; its lightning and
        // static zap prefabs are the general data's; each mode's name is also a scene the vote can load.
        public static void Lobby(Action buildArena)
        {
            GameGeneralData general = GameType.Instance.gameGeneralData;
            general.lightningStrike = Parts.Prefab("LightningStrike", typeof(LightningFollow));
            general.staticZap = Parts.Prefab("StaticZap", typeof(StaticZap));

            MultiplayerModeData mode = ScriptableObject.CreateInstance<MultiplayerModeData>();
            mode.name = mode.displayName = MultiplayerGameMode.BlackWhite.ToString();
            mode.multiplayerGameMode = MultiplayerGameMode.BlackWhite;
            mode.maxScore = 5;
            mode.gameDuration = 120f;
            HotPotatoSpecialRules_Client rules = ScriptableObject.CreateInstance<HotPotatoSpecialRules_Client>();
            rules.passGlobalSoundParameter = "hotPotatoPass";
            Parts.Fill(rules, null, new GameObject[0], 0);
            mode.specialRulesClient.Add(rules);
            GameModeInventory.Instance.MultiplayerModes.Add(mode);
            if (StartInHotPotato)
            {
                GameType.Instance.gameModeData = GameType.Instance.originalGameModeData = mode;
            }
            foreach (MultiplayerModeData each in GameModeInventory.Instance.MultiplayerModes)
            {
                Engine.RegisterScene(each.name, buildArena);
            }

            // The score panel's crown grows in when its player takes the lead and shrinks away when the lead is lost.
            PlayerToken token = Engine.PrefabRoot.Find("PlayerScorePanel").GetComponentInChildren<PlayerToken>(true);
            Hud.Grow(token.OnGainCrownSequencer, token.crown);
            Hud.Shrink(token.OnLoseCrownSequencer, token.crown);
        }

        // In the level scene the hot potato panel, the scoreboards and their "Press A" wait hidden until shown; the
        // score panels stand 100 apart and the vote count flashes six times.
        public static void Arena()
        {
            UnityEngine.Object.FindObjectOfType<UIManager>().hotPotato.gameObject.SetActive(false);
            foreach (ScorePanelManager scores in UnityEngine.Object.FindObjectsOfType<ScorePanelManager>())
            {
                scores.scorePanelHolder.verticalPadding = 100f;
                scores.gameModeVoteManager.voteIterarions = 6;
                scores.holder.transform.localScale = Vector3.zero;
                scores.scorePanelPressA.SetActive(false);

                // The board and its "Press A" grow in when shown, and so does each of the vote's options.
                Hud.Grow(scores.onRevealSequencer, scores.holder);
                Hud.Grow(scores.onShowPressASequencer, scores.scorePanelPressA);
                foreach (GameModeVoteOption option in scores.gameModeVoteManager.options)
                {
                    Hud.Grow(option.onRevealGameMode, option.gameObject);
                }
            }
        }
    }
}
