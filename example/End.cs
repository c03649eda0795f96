// The start (the engine's part) for the end screen: what the podium scene and the main menu hold beyond blank parts, a start on the podium, and what they print.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrunoMikoski.AnimationSequencer;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the podium and main-menu parts, starts straight on the podium from the command line,
    /// clicks UI controls by name and prints what the end screens show.
    /// </summary>
    public static class End
    {
        /// <summary>
        /// Both podium skip times are set to this value, so the press-A prompt can show only after
        /// 2 seconds.
        /// </summary>
        public const float PromptDelay = 2f;
        /// <summary>
        /// The order matches the gold, silver, bronze and empty sprite fields that NameMedals
        /// renames, which is how Medals can print a medal's sprite by its rank.
        /// </summary>
        public static readonly string[] MedalNames = { "gold", "silver", "bronze", "empty" };

        // The podium scene once its blank parts are in (called last by Level.BuildPodium): the podium figure's
        // body renderer, unlit flame and sounds; the confetti systems; the medal panel whose reveal shows the medals;
        // the press-A prompt (hidden until the podium shows it); the podium steps and the burning runner.
        public static void Podium(Podium podium)
        {
            GameObject figure = podium.playerPref;
            // Print later reads this renderer's _MainTex to find which player setup the figure
            // wears.
            figure.GetComponent<PlayerSkinClient>().bodyRenderer = figure.GetComponentInChildren<SkinnedMeshRenderer>(true);
            // Get reads the figure's Flame field by reflection, and the flame starts switched off.
            Get<ParticleSystem>(figure.GetComponent<PlayerPodium>(), "Flame").gameObject.SetActive(false);
            foreach (string sound in new[] { "burningBallSoundEvent", "burnSoundEvent", "footStepSoundEvent" })
            {
                // Each sound field gets an event path made from its own field name.
                Parts.Set(figure.GetComponent<PlayerPodium>(), sound, "event:/PlayerPodium/" + sound);
            }
            // Passing true finds the Animator even on an inactive child, and the event receiver is
            // added to that same object.
            figure.GetComponentInChildren<Animator>(true).gameObject.AddComponent<PlayerAnimatorEventPodium>();
            // The palettes' idol colour is the player's colour (the confetti takes it).
            foreach (PlayerSetupData setup in GameType.Instance.gameGeneralData.playerSetupDatas)
            {
                // This changes the shared palette assets, so every later use of idolFill in the
                // run sees the body colour.
                setup.colorPalette.idolFill = setup.colorPalette.mainBodyColor;
            }

            PodiumConfettiManager confetti = podium.confettiManager;
            foreach (string list in new[] { "confettis1", "confettis2", "confettis3", "confettis4" })
            {
                // Each confetti system is named after the public list field it is added to.
                ParticleSystem system = Parts.Make(list, confetti.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                ParticleSystem.MainModule main = system.main;
                main.playOnAwake = false;
                main.duration = 0.5f;
                // Each burst is half a second long and its particles live half a second, and none
                // plays until the confetti manager starts it.
                main.startLifetime = 0.5f;
                ((List<ParticleSystem>)typeof(PodiumConfettiManager).GetField(list).GetValue(confetti)).Add(system);
            }
            // Three gaps of 0.3 seconds space the confetti bursts.
            confetti.delaysInSequence = new[] { 0.3f, 0.3f, 0.3f };

            MedalHolder medals = podium.medalHolder;
            medals.delayBeforeShowingMedals = medals.delayBetweenMedals = 0.3f;
            // The reveal's only step calls StartShowMedals on the holder, so medals appear through
            // the reveal and then with 0.3-second gaps.
            medals.reveal.animationSteps = new AnimationStepBase[] { new InvokeCallbackAnimationStep { Target = medals, MethodName = "StartShowMedals", Duration = 0.2f } };
            foreach (Medal medal in new[] { medals.firstMedal, medals.secondMedal, medals.thirdMedal })
            {
                // Sprites are shared objects, so renaming them here renames them everywhere they
                // are used, which gives the print readable medal names.
                NameMedals(medal);
            }
            podium.timeBeforeSkippable = podium.timeBeforeSkippableMedal = PromptDelay;
            // The prompt starts hidden, and Print reports "hidden" until the podium turns it on.
            Get<GameObject>(podium, "pressA").SetActive(false);

            // The step colours go gold, silver and bronze for places 1 to 3.
            Color[] stepColors = { new Color(1f, 0.8f, 0.2f), new Color(0.8f, 0.8f, 0.8f), new Color(0.8f, 0.5f, 0.2f) };
            for (int i = 0; i < stepColors.Length; i++)
            {
                PodiumPiece piece = Parts.Make("Step" + (i + 1), podium.transform, typeof(MeshRenderer), typeof(PodiumPiece)).GetComponent<PodiumPiece>();
                // Each step sits one unit below its place's position, so podium.positions needs at
                // least three entries.
                piece.transform.position = podium.positions[i].position + Vector3.down;
                piece.MyRenderer = piece.GetComponent<MeshRenderer>();
                piece.MyRenderer.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
                piece.color = stepColors[i];
            }
            // The burning runner's range spans x from -4 to 12 along z = 4, and the runner starts
            // at x = 0 inside it.
            podium.burningMinPos.position = new Vector3(-4f, 0f, 4f);
            podium.burningMaxPos.position = new Vector3(12f, 0f, 4f);
            GameObject runner = Parts.Make("BurningPlayer", null, typeof(CharacterController), typeof(PodiumBurningPlayer));
            runner.transform.position = new Vector3(0f, 0f, 4f);
            GameObject model = Parts.Make("Model", runner.transform);
            for (int i = 0; i < 4; i++)
            {
                Parts.Make("Part" + i, model.transform);
            }
        }

        private static void NameMedals(Medal medal)
        {
            // The array order must match MedalNames: gold, silver, bronze, empty.
            Sprite[] sprites = { medal.goldMedal, medal.silverMedal, medal.bronzeMedal, medal.emptyMedal };
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].name = MedalNames[i];
            }
        }

        // The start on the podium (`--podium [Easy|Medium|Bozo]`), with what the last level leaves behind: the final
        // order 2nd player, 1st player, 3rd player...; with a bot level, a single-player match (player 1 the human).
        public static void StartOnPodium(string[] args)
        {
            // This is the index of the flag, and the word after it is read as the bot level.
            int at = Array.IndexOf(args, "--podium");
            List<PlayerMatchInfo> players = MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos;
            // TryParse ignores case, so "bozo" also selects a single-player match at that level.
            if (at + 1 < args.Length && Enum.TryParse(args[at + 1], true, out BotLevel level))
            {
                GameType.Instance.singlePlayer = true;
                GameType.Instance.botLevel = level;
                // Every player but the first becomes a bot, which leaves player 1 as the human.
                players.Skip(1).ToList().ForEach(p => p.isBot = true);
            }
            List<byte> order = players.Select(p => p.PlayerId).ToList();
            // Swapping the first two ids turns players 1, 2, 3, 4 into the order 2, 1, 3, 4; with
            // a single player, the one-element reverse changes nothing.
            order.Reverse(0, Math.Min(2, order.Count));
            MatchInfoHolder.Instance.FinalOrder = order.ToArray();
            SceneManager.LoadScene(Level.Podium);
        }

        // The main menu scene: its carousel script and the mode postcards' carousel.
        public static void BuildMainMenu()
        {
            GameObject canvas = Parts.Make("MainMenu", null, typeof(RectTransform), typeof(Canvas), typeof(MainMenuManager));
            PostCardManager manager = Parts.Make("PostCards", canvas.transform, typeof(RectTransform), typeof(PostCardManager)).GetComponent<PostCardManager>();
            Parts.Set(manager, "changePostcardDuration", 0.5f);
            Parts.Set(manager, "rotationAmount", new Vector3(0f, 30f, 0f));

            // The prefab carries PostcardListeners, so every instance wires its toggles in Awake.
            ModePostcard card = Parts.Prefab("ModePostcard", typeof(RectTransform), typeof(ModePostcard), typeof(PostcardListeners)).GetComponent<ModePostcard>();
            card.postCardBackGround = Parts.Make("Background", card.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            card.postCardBackGround.rectTransform.sizeDelta = new Vector2(600f, 800f);
            card.medalHolder = Parts.Make("Medals", card.transform, typeof(RectTransform));
            Medal[] medals = new Medal[3];
            for (int i = 0; i < 3; i++)
            {
                medals[i] = Parts.Make("Medal" + (i + 1), card.medalHolder.transform, typeof(RectTransform), typeof(Medal)).GetComponent<Medal>();
            }
            card.bronzeMedal = medals[0];
            card.silverMedal = medals[1];
            // medals[0] is bronze and medals[2] is gold, so Print lists a postcard's medals as
            // bronze, silver, gold.
            card.goldMedal = medals[2];
            card.options = Parts.Make("Options", card.transform, typeof(RectTransform));
            card.playTutorialToggle = Parts.Make("playTutorialToggle", card.options.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            card.targetIndicator = Parts.Make("targetIndicator", card.options.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            Parts.Fill(card.gameObject);
            // NameMedals runs after Parts.Fill because it reads and renames each medal's sprite
            // fields.
            Array.ForEach(medals, NameMedals);
            manager.postcardPrefab = card;

            // The MainCamera tag is what lets Camera.main find this camera.
            Parts.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Parts.Make("EventSystem", null, typeof(EventSystem));
            Parts.Make("Sound", null, typeof(SoundManagerDralaLio), typeof(SoundPlayer));
            // The last loaded scene is taken as the main menu, and all its root objects are
            // filled.
            Parts.Fill(SceneManager.GetSceneAt(SceneManager.sceneCount - 1).GetRootGameObjects());
        }

        // The prefab's persistent listeners: each toggle calls its card's toggle method.
        public class PostcardListeners : MonoBehaviour
        {
            /// <summary>
            /// The toggles' new values are ignored; each change just calls the card's own toggle
            /// method.
            /// </summary>
            private void Awake()
            {
                ModePostcard card = GetComponent<ModePostcard>();
                card.playTutorialToggle.onValueChanged.AddListener(on => card.TooglePlayTutorial());
                card.targetIndicator.onValueChanged.AddListener(on => card.ToogleTargetIndicator());
            }
        }

        // `click <name>`: the UI submits the active button or toggle of that name (the selected one first, then its neighbours).
        public static void Click(string name)
        {
            // Without an EventSystem, nothing counts as selected and every match ranks by find
            // order alone.
            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            // Matches rank 0 for the selected object, 1 for its siblings and 2 for the rest;
            // OrderBy is stable, so ties keep find order, and inactive objects are never found.
            Selectable target = UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s.name == name).OrderBy(s => s.gameObject == selected ? 0 : selected && s.transform.parent == selected.transform.parent ? 1 : 2).FirstOrDefault();
            if (target == null)
            {
                throw new FormatException("No active button or toggle " + name + ".");
            }
            BaseEventData data = new BaseEventData(EventSystem.current);
            // Only toggles and buttons are submitted, so a matched Selectable of another kind is
            // found but left untouched.
            if (target is Toggle toggle)
            {
                toggle.OnSubmit(data);
            }
            else if (target is Button button)
            {
                button.OnSubmit(data);
            }
        }

        // What the end screen shows: the podium places (player, face, crown), the prompt, the medals revealed, the
        // medals saved; the postcards (mode, lane, medals) and the saved settings.
        public static void Print(Action<string, string> show)
        {
            string scene = SceneManager.GetActiveScene().name;
            Podium podium = scene == Level.Podium ? UnityEngine.Object.FindObjectOfType<Podium>() : null;
            if (podium)
            {
                foreach (PlayerPodium figure in UnityEngine.Object.FindObjectsOfType<PlayerPodium>())
                {
                    // The place is the index of the position within 0.01 of the figure, so a
                    // figure at none of them prints as place 0.
                    int place = podium.positions.FindIndex(p => Vector3.Distance(p.position, figure.transform.position) < 0.01f);
                    Texture skin = figure.GetComponent<PlayerSkinClient>().bodyRenderer.material.GetTexture("_MainTex");
                    // The setup whose texture matches the figure's skin gives the name, and "?" is
                    // printed when none matches.
                    PlayerSetupData setup = GameType.Instance.gameGeneralData.playerSetupDatas.FirstOrDefault(s => s.texture == skin);
                    bool crown = figure.GetComponentsInChildren<Transform>().Any(t => t.name == "crownPrefab(Clone)");
                    // The face's base expression is read through two reflected fields: the
                    // figure's face, then its baseExpression.
                    show("podium place " + (place + 1), (setup ? setup.name : "?") + ", face " + Get<string>(Get<Face>(figure, "face"), "baseExpression") + (crown ? ", crown" : ""));
                }
                show("podium prompt", Get<GameObject>(podium, "pressA").activeSelf ? "press A" : "hidden");
                // Medals on the podium are printed only in single-player matches.
                if (GameType.Instance.singlePlayer)
                {
                    MedalHolder holder = podium.medalHolder;
                    show("podium medals", Medals(holder.firstMedal, holder.secondMedal, holder.thirdMedal));
                }
            }
            PostCardManager cards = scene == Level.MainMenu ? UnityEngine.Object.FindObjectOfType<PostCardManager>() : null;
            if (cards)
            {
                foreach (ModePostcard card in cards.GetComponentsInChildren<ModePostcard>())
                {
                    float x = card.transform.localPosition.x;
                    // A local x below -1 reads "left", above 1 "right", and anything between, such
                    // as 0.5, "centre"; medals are listed only while the holder is active.
                    show("postcard " + card.gameMode, (x < -1f ? "left" : x > 1f ? "right" : "centre") + (card.medalHolder.activeSelf ? ", medals " + Medals(card.bronzeMedal, card.silverMedal, card.goldMedal) : ""));
                }
            }
            if (GameModeInventory.Instance)
            {
                foreach (MultiplayerModeData mode in GameModeInventory.Instance.MultiplayerModes)
                {
                    // GetString returns an empty string for a missing key, so modes with nothing
                    // saved are skipped.
                    if (PlayerPrefs.GetString(mode.multiplayerGameMode.ToString()) != "")
                    {
                        show("saved medals " + mode.multiplayerGameMode, PlayerPrefs.GetString(mode.multiplayerGameMode.ToString()));
                    }
                }
            }
            foreach (string key in new[] { "PlayTutorial", "TargetIndicator", "MaxScore" })
            {
                // Only settings that were saved are printed, as their integer values.
                if (PlayerPrefs.HasKey(key))
                {
                    show("saved " + key, PlayerPrefs.GetInt(key).ToString());
                }
            }
        }

        // Each medal's sprite ("-" before one is set).
        public static string Medals(params Medal[] medals)
        {
            // For example, a gold first medal and two unset ones print as "gold, -, -".
            return string.Join(", ", medals.Select(m => m.medal.sprite ? m.medal.sprite.name : "-"));
        }

        public static T Get<T>(object target, string field)
        {
            // Reads a public or private instance field looked up on the object's runtime type and
            // casts it to T.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
