// The start (the engine's part): what the HUD's prefabs and the level scene's HUD hold beyond blank parts: the clips, sequence steps, layout and menu wiring the HUD jobs rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrunoMikoski.AnimationSequencer;
using DralaLio.UI;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Static builder that fills HUD components with clips, animation steps, layout and input
    /// wiring. Level.Lobby calls Prefabs on the prefab assets after they are made. Level.BuildArena
    /// calls Arena once the scene's parts are filled. Print reads the resulting state back as label
    /// and value pairs.
    /// </summary>
    public static class Hud
    {
        // The prefabs: the above-player message's clips end with the DestroyThis animation event; the live panel's gain
        // sequence writes the score when it ends; the first mode also runs on a round clock.
        public static void Prefabs(GameGeneralData general, GameObject player, MultiplayerModeData firstMode)
        {
            // The icon is found with includeInactive true, so an inactive modifier canvas still
            // yields it. It needs an Animator, which Level.Prefabs adds before Lobby calls this
            // method.
            Animator icon = player.GetComponentInChildren<PlayerModifierCanvas>(true).modifierIconPrefab.GetComponent<Animator>();
            // The states below go into a newly created controller rather than into whatever the
            // prefab held.
            icon.runtimeAnimatorController = new RuntimeAnimatorController();
            foreach (string state in new[] { "GainModifier", "LoseModifier" })
            {
                // The event time equals the clip length, 1 second, so DestroyThis fires only once
                // the clip has played through.
                AnimationClip clip = new AnimationClip { name = state, length = 1f };
                clip.AddEvent(new AnimationEvent { functionName = "DestroyThis", time = 1f });
                icon.runtimeAnimatorController.AddState(state, clip);
            }

            PlayerLivePanel panel = general.playerLivePanelPrefab.GetComponent<PlayerLivePanel>();
            // The callback targets the same panel whose sequencer holds it. It comes after the 0.3
            // second Gain step, so the score is added when that step ends.
            panel.onGainPointSequencer.animationSteps = new AnimationStepBase[]
            {
                new AnimationStepBase { Name = "Gain", Duration = 0.3f },
                new InvokeCallbackAnimationStep { Target = panel, MethodName = "AddScoreWithAnimation" }
            };

            // The |= adds TimeRunsOut to the mode's end conditions and keeps any flags already
            // set.
            firstMode.endCondition |= EndCondition.TimeRunsOut;
            // The mode passed in is modes[0] from Level.Lobby, the Duel mode, whose gameDuration
            // is 120 seconds.
            firstMode.showTimerAt = 10f;
        }

        // The level's HUD: the live panels' row, the round clock on the LED screen, and the pause menu (resume and options
        // buttons, the options' music and SFX sliders 0 to 5) driven by the players' sticks and A through the UI input module.
        public static void Arena(UIManager ui)
        {
            // The row is made under the parent of the first panel holder, so it sits where the
            // holders were. Reading playerPanelHolders[0] needs at least one entry; BuildArena
            // makes four.
            PlayerLivePanelHolder row = Parts.Make("LivePanels", ui.playerPanelHolders[0].parent, typeof(RectTransform), typeof(HorizontalLayoutGroup), typeof(PlayerLivePanelHolder)).GetComponent<PlayerLivePanelHolder>();
            ui.playerLivePanelHolder = row.GetComponent<HorizontalLayoutGroup>();
            // Three heights, 10 units apart: -480, -470 and -460.
            row.pos = new[] { new Vector3(0f, -480f, 0f), new Vector3(0f, -470f, 0f), new Vector3(0f, -460f, 0f) };
            foreach (Transform holder in ui.playerPanelHolders)
            {
                // worldPositionStays is false, so each holder keeps its local values and the
                // HorizontalLayoutGroup lays it out as a child of the row.
                holder.SetParent(row.transform, false);
            }

            // FindObjectOfType returns a single instance. BuildArena makes one UICountDown and one
            // LedScreenManager, the latter on the "Arena" object.
            UICountDown clock = Object.FindObjectOfType<UICountDown>();
            clock.clock = Object.FindObjectOfType<LedScreenManager>().CountdownText;
            // The countdown text starts hidden.
            clock.clock.gameObject.SetActive(false);

            // The intro panels: hidden until their state; the prompts and the description grow in; "Ready..." then "Go!"
            // with the intro's three sound steps; the tutorial tips appear and go.
            ui.GoldenGoalCanvas.SetActive(false);
            ui.transparentBackground.pressA.SetActive(false);
            ui.gameControls.gameObject.SetActive(false);
            ui.startGameCanvas.SetActive(false);
            // Each Grow call replaces the sequence's steps with one 0.3 second scale step on its
            // target.
            Grow(ui.gameControls.onRevealGameMode, ui.gameControls.descriptionElements);
            Grow(ui.gameControls.onShowPressA, ui.gameControls.pressA);
            Grow(ui.transparentBackground.onShowPressA, ui.transparentBackground.pressA);
            UIGameStart intro = ui.startGameCanvas.GetComponent<UIGameStart>();
            intro.gameObject.AddComponent<SoundPlayer>();
            // Text also stores each holder's transform in the named field of intro, readyHolder or
            // goHolder, and returns it inactive.
            GameObject ready = Text("Ready", intro, "readyHolder", "Ready...");
            GameObject go = Text("Go", intro, "goHolder", "Go!");
            // Join steps start together with the step before them, and the rest follow in order
            // after their Delay. Ready shows with the first sound. After 0.6 s the second sound
            // plays. After another 0.6 s Ready hides as Go shows and goCallback runs. After a
            // further 0.6 s Go hides.
            intro.startAnim.animationSteps = new AnimationStepBase[]
            {
                new GameObjectAnimationStep { Target = ready },
                new InvokeCallbackAnimationStep { FlowType = FlowType.Join, Target = intro, MethodName = "PlayFirstSound" },
                new InvokeCallbackAnimationStep { Delay = 0.6f, Target = intro, MethodName = "PlaySecondSound" },
                new GameObjectAnimationStep { Delay = 0.6f, Target = ready, Active = false },
                new GameObjectAnimationStep { FlowType = FlowType.Join, Target = go },
                new InvokeCallbackAnimationStep { FlowType = FlowType.Join, Target = intro, MethodName = "goCallback" },
                new GameObjectAnimationStep { Delay = 0.6f, Target = go, Active = false }
            };
            // Show hides each tip and gives it a 0.3 second reveal and a 0.3 second hide that
            // switch its active state.
            CanvasTutorial tips = Object.FindObjectOfType<CanvasTutorial>();
            Show(tips.aimReveal, tips.aimHide, tips.andNowText.gameObject);
            Show(tips.rollReveal, tips.rollHide, tips.rollText.gameObject);
            Show(tips.kickReveal, tips.kickHide, tips.kickText.gameObject);

            // The loading postcard, front side up: it grows in on load and again in the centre, turns over to its back and
            // shrinks away.
            PostCardLoadingScreen card = Object.FindObjectOfType<PostCardLoadingScreen>();
            // Starting at zero scale makes the show sequence's scale step the one that brings the
            // card into view.
            card.transform.localScale = Vector3.zero;
            card.back.SetActive(false);
            Grow(card.showSequencer, card.gameObject);
            Grow(card.centerSequencer, card.gameObject);
            // The flip has no tween of its own, only the callback.
            card.flipSequencer.animationSteps = new AnimationStepBase[] { new InvokeCallbackAnimationStep { Target = card, MethodName = "ChangePostCardBack" } };
            Shrink(card.hideSequencer, card.gameObject);

            PauseManager pause = ui.pauseCanvas;
            // Moving the button into pauseHolder lets the hide sequence's shrink of pauseHolder
            // take it along with the options button.
            pause.mainMultiplayerButton.transform.SetParent(pause.pauseHolder.transform, false);
            pause.mainMultiplayerButton.onClick.AddListener(pause.Toggle);
            Button options = Parts.Make("OptionsButton", pause.pauseHolder.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
            options.onClick.AddListener(pause.ShowOptions);
            // Resume is added first and options second.
            pause.buttons.Add(pause.mainMultiplayerButton);
            pause.buttons.Add(options);
            // The pause button and the resume button are one and the same object.
            ui.pauseButton = pause.mainMultiplayerButton.gameObject;
            // Slider stores each slider in the named field of pause. Only the music slider is also
            // kept on pause.musicSlider, which Print reads.
            pause.musicSlider = Slider("MusicSlider", pause, "musicVolumeSlider");
            Slider("SFXSlider", pause, "sfxVolumeSlider");
            // The pause holder shrinks to zero over 0.2 s while the option holder, joined to that
            // step, scales to the action's default scale. ActivateOptionMenu then runs. This is
            // the passage from the pause buttons to the options.
            pause.hidePause.animationSteps = new AnimationStepBase[]
            {
                new DOTweenAnimationStep { Target = pause.pauseHolder, Duration = 0.2f, Actions = new DOTweenActionBase[] { new ScaleDOTweenAction { Scale = Vector3.zero } } },
                new DOTweenAnimationStep { Target = pause.optionHolder, Duration = 0.2f, FlowType = FlowType.Join, Actions = new DOTweenActionBase[] { new ScaleDOTweenAction() } },
                new InvokeCallbackAnimationStep { Target = pause, MethodName = "ActivateOptionMenu" }
            };

            // The module goes on the scene's EventSystem, the one BuildArena makes. The axis and
            // button strings are Rewired action names and must match the input setup.
            RewiredStandaloneInputModule input = Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<RewiredStandaloneInputModule>();
            input.horizontalAxis = "Move Horizontal";
            input.verticalAxis = "Move Vertical";
            input.submitButton = "ButtonA";
        }

        // What the start prints of the HUD beyond its texts: each live panel, the panels shown, time, the pause menu.
        public static void Print(Action<string, string> show)
        {
            // When no UIManager instance exists, nothing at all is printed.
            UIManager ui = UIManager.Instance;
            if (ui == null)
            {
                return;
            }
            foreach (PlayerLivePanel panel in Object.FindObjectsOfType<PlayerLivePanel>())
            {
                // Each panel's value reads in this order: lives, each modifier's data name, ticked
                // crosses, the KO face, then the idol gauge when it is shown.
                List<string> parts = new List<string> { "lives " + panel.liveLeft };
                parts.AddRange(panel.modifiers.Select(m => m.modifierData.name));
                // A cross counts as ticked only when its sprite is the panel's checkMark sprite.
                parts.AddRange(new[] { panel.crossKick, panel.crossRoll }.Where(c => c.sprite == panel.checkMark).Select(c => c.name + " ticked"));
                // This compares the icon's faceImage sprite with the panel's koIcon, both read
                // through End.Get by field name.
                if (End.Get<Image>(panel.IconHolder.GetComponentInChildren<ModularIcon>(), "faceImage").sprite == End.Get<Sprite>(panel, "koIcon"))
                {
                    parts.Add("KO face");
                }
                if (panel.IdolSlider.gameObject.activeSelf)
                {
                    // InvariantCulture keeps a dot as the decimal mark whatever the machine's
                    // locale.
                    parts.Add("idol gauge " + panel.IdolSlider.value.ToString(CultureInfo.InvariantCulture));
                }
                // A playerId of 0 prints "P1 panel". A negative playerId falls back to the team,
                // so teamId 2 gives "team 2 panel".
                show(panel.playerId >= 0 ? "P" + (panel.playerId + 1) + " panel" : "team " + panel.teamId + " panel", string.Join(", ", parts));
            }
            CanvasTutorial tips = CanvasTutorial.Instance;
            // When tips is missing, its three entries are null; the filter below drops them.
            GameObject[] shown = { ui.transparentBackground.gameObject, ui.transparentBackground.pressA, ui.gameControls.gameObject, ui.gameControls.pressA,
                ui.startGameCanvas, ui.GoldenGoalCanvas, tips ? tips.andNowText.gameObject : null, tips ? tips.rollText.gameObject : null, tips ? tips.kickText.gameObject : null };
            // The o && test drops null or destroyed objects. activeInHierarchy leaves out objects
            // under an inactive parent.
            show("HUD shown", string.Join(", ", shown.Where(o => o && o.activeInHierarchy).Select(o => o.name)));
            show("time scale", Time.timeScale.ToString(CultureInfo.InvariantCulture));
            PauseManager pause = ui.pauseCanvas;
            if (pause.gameObject.activeSelf)
            {
                GameObject selected = EventSystem.current.currentSelectedGameObject;
                // A pref counts as muted only when its value is 2. GetInt returns 0 for a missing
                // key, so an unset pref reads as not muted.
                show("pause menu", "selected " + (selected ? selected.name : "none") + ", music " + pause.musicSlider.value + ", music muted " + (PlayerPrefs.GetInt("MusicEnable") == 2)
                    + ", SFX muted " + (PlayerPrefs.GetInt("SFXEnable") == 2));
            }
        }

        /// <summary>
        /// Grow scales the target to ScaleDOTweenAction's default scale over 0.3 s, and Shrink
        /// scales it to zero. Both replace every existing step.
        /// </summary>
        public static void Grow(AnimationSequencerController sequence, GameObject target)
        {
            sequence.animationSteps = new AnimationStepBase[] { new DOTweenAnimationStep { Target = target, Duration = 0.3f, Actions = new DOTweenActionBase[] { new ScaleDOTweenAction() } } };
        }

        public static void Shrink(AnimationSequencerController sequence, GameObject target)
        {
            sequence.animationSteps = new AnimationStepBase[] { new DOTweenAnimationStep { Target = target, Duration = 0.3f, Actions = new DOTweenActionBase[] { new ScaleDOTweenAction { Scale = Vector3.zero } } } };
        }

        private static void Show(AnimationSequencerController reveal, AnimationSequencerController hide, GameObject tip)
        {
            // The tip starts inactive, so the reveal step is what first shows it.
            tip.SetActive(false);
            reveal.animationSteps = new AnimationStepBase[] { new GameObjectAnimationStep { Target = tip, Duration = 0.3f } };
            hide.animationSteps = new AnimationStepBase[] { new GameObjectAnimationStep { Target = tip, Active = false, Duration = 0.3f } };
        }

        private static GameObject Text(string name, UIGameStart intro, string field, string text)
        {
            GameObject holder = Parts.Make(name, intro.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
            holder.GetComponent<TextMeshProUGUI>().text = text;
            holder.SetActive(false);
            Parts.Set(intro, field, holder.transform);
            return holder;
        }

        /// <summary>
        /// Unity's Slider keeps minValue 0, so with maxValue 5 and wholeNumbers set, the slider
        /// takes the six values 0 through 5.
        /// </summary>
        private static Slider Slider(string name, PauseManager pause, string field)
        {
            Slider slider = Parts.Make(name, pause.optionHolder.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            slider.maxValue = 5f;
            slider.wholeNumbers = true;
            Parts.Set(pause, field, slider);
            return slider;
        }
    }
}
