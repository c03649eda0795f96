// The start (the engine's part): the arena's props as the level scene would hold them (a floor of tiles, holes with their signalers, LED panel groups, the LED screen and its camera, the idol prefab), and what they show for the print.
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DralaLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class ArenaProps
    {
        // Called while the level scene is built, before its blank parts are filled.
        public static void Build()
        {
            // Build relies on this same object also carrying LedPanelManager and LedScreenManager,
            // which are fetched from it below with GetComponent, so all three props hang off one
            // arena object.
            GameObject arena = Object.FindObjectOfType<FloorManagerClient>().gameObject;

            // Tiles 1 to 3: a shake, a blink whose "Delay" step the tile shortens, a fall that takes the tile away.
            for (int i = 0; i < 3; i++)
            {
                // Tiles are named Tile1 to Tile3 under the arena, and the loop places them at x =
                // -2, 0 and 2 along z = -4.
                FloorTileClient tile = Parts.Make("Tile" + (i + 1), arena.transform, typeof(FloorTileClient)).GetComponent<FloorTileClient>();
                tile.transform.position = new Vector3(i * 2f - 2f, 0f, -4f);
                // The Model child is the target of both the shake and the blink, while the fall
                // acts on the tile's own object.
                GameObject model = Parts.Make("Model", tile.transform, typeof(MeshRenderer));
                // The shake is a single 3-second punch-scale of the model.
                tile.shakeAnimation = Sequence("Shake", tile.transform, new DOTweenAnimationStep { Target = model, Duration = 3f, Actions = new DOTweenActionBase[] { new PunchScaleDOTweenAction() } });
                tile.blinkSequence = Sequence("Blink", tile.transform, new DOTweenAnimationStep { Name = "Delay", Target = model, Duration = 0.4f });
                // The fall switches the tile's own object off after a 1-second delay, and States
                // reads that inactive object as "fallen".
                tile.fallAnimation = Sequence("Fall", tile.transform, new GameObjectAnimationStep { Target = tile.gameObject, Active = false, Delay = 1f });
            }
            // AutoSetup runs only after all three tiles and their sequences exist under the arena.
            arena.GetComponent<FloorManagerClient>().AutoSetup();

            // Holes 0 and 1: a splash, a flag and a goal highlight shown on demand, a shield the signaler's sequences raise and lower.
            for (byte i = 0; i < 2; i++)
            {
                // Holes are made with a null parent rather than under the arena, each with a
                // SoundPlayer beside the HoleClient.
                HoleClient hole = Parts.Make("Hole" + (i + 1), null, typeof(HoleClient), typeof(SoundPlayer)).GetComponent<HoleClient>();
                // The byte loop index becomes the hole's Id, so States reports "hole 0" and "hole
                // 1".
                hole.Id = i;
                // With a spacing of 12 the two holes sit at x = -6 and x = 6.
                hole.transform.position = new Vector3(i * 12f - 6f, 0f, 0f);
                Parts.Set(hole, "holeSoundEvent", "event:/HoleClient/holeSoundEvent");
                hole.holeParameterValidityName = "Validity";
                hole.splash = Parts.Make("Splash", hole.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                ParticleSystem.MainModule splash = hole.splash.main;
                // The main module is fetched as a local value, but setting playOnAwake through it
                // still changes the particle system, so the splash doesn't fire when the scene
                // starts.
                splash.playOnAwake = false;
                hole.flag = Parts.Make("Flag", hole.transform);
                // The flag starts hidden, and States lists it only while it is active and its x
                // scale is above 0.1.
                hole.flag.SetActive(false);
                hole.goalHighlight = Parts.Make("GoalHighlight", hole.transform);
                // The ring gets an opaque white material, so States reads it as a steady
                // "highlight" and treats an alpha below 1 as blinking.
                Parts.Make("Ring", hole.goalHighlight.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.white };
                hole.goalHighlight.SetActive(false);
                HoleSignaler signaler = Parts.Make("Signaler", hole.transform, typeof(HoleSignaler)).GetComponent<HoleSignaler>();
                // States finds the shield by the path "Signaler/Shield", so these two names must
                // stay as they are.
                GameObject shield = Parts.Make("Shield", signaler.transform);
                Parts.Set(signaler, "shield", shield);
                // Block only switches the shield on, and Unblock below only switches it off, so
                // "blocked" in the print follows the last of the two that ran.
                Parts.Set(signaler, "blockAnimation", Sequence("Block", signaler.transform, new GameObjectAnimationStep { Target = shield, Active = true }));
                Parts.Set(signaler, "unblockAnimation", Sequence("Unblock", signaler.transform, new GameObjectAnimationStep { Target = shield, Active = false }));
                Parts.Set(hole, "signaler", signaler);
            }

            // LED panel groups 0 (two panels side by side) and 1 (one panel), each panel with its LED material second.
            LedPanelManager panels = arena.GetComponent<LedPanelManager>();
            List<LedPanelGroup> groups = new List<LedPanelGroup>();
            for (byte g = 0; g < 2; g++)
            {
                LedPanelGroup group = Parts.Make("LedPanelGroup" + g, arena.transform, typeof(LedPanelGroup)).GetComponent<LedPanelGroup>();
                group.Id = g;
                // Group 0 faces the arena from z = 10 and group 1 from z = -10, both 3 units up.
                group.transform.position = new Vector3(0f, 3f, g == 0 ? 10f : -10f);
                // Each group gets its own 64 by 16 duplicated texture, made without a depth
                // buffer.
                Parts.Set(group, "dupliRenderTexture", new RenderTexture(64, 16, 0) { name = "Duplicated" });
                // One 128 by 16 display texture is shared by every panel in the group.
                RenderTexture display = new RenderTexture(128, 16, 0) { name = "Display" + g };
                List<LedPanel> inGroup = new List<LedPanel>();
                // The bound 2 - g gives group 0 two panels and group 1 a single one.
                for (int i = 0; i < 2 - g; i++)
                {
                    LedPanel panel = Parts.Make("LedPanel" + (i + 1), group.transform, typeof(LedPanel)).GetComponent<LedPanel>();
                    // Panels sit at local x = -2 and 2, so the single panel of group 1 is at -2.
                    panel.transform.localPosition = new Vector3(i * 4f - 2f, 0f, 0f);
                    MeshRenderer screen = Parts.Make("Screen", panel.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                    // The LED material must stay at index 1, because States reads the "Glitch"
                    // float from sharedMaterials[1].
                    screen.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Frame" }, new Material(Shader.Find("Standard")) { name = "Led" } };
                    Parts.Set(panel, "myRenderer", screen);
                    Parts.Set(panel, "displayRenderTexture", display);
                    inGroup.Add(panel);
                }
                // Each group gets its own list, filled with only the panels built in the inner
                // loop for that group.
                Parts.Set(group, "panelsInGroup", inGroup);
                groups.Add(group);
            }
            Parts.Set(panels, "ledPanelsGroups", groups);

            // The LED screen: the logo at first, the countdown and the winner canvas hidden; its camera takes the hook's place.
            LedScreenManager screenManager = arena.GetComponent<LedScreenManager>();
            // The countdown text starts hidden, so the screen reads as the logo (or blank) until
            // something shows it.
            screenManager.CountdownText = Parts.Make("CountdownText", arena.transform, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            screenManager.CountdownText.gameObject.SetActive(false);
            screenManager.winnerCanvas = Parts.Make("WinnerCanvas", arena.transform, typeof(RectTransform));
            screenManager.soloWinnerIcon = Icon("SoloWinner", screenManager.winnerCanvas.transform);
            screenManager.teamWinnerIconLeft = Icon("TeamWinnerLeft", screenManager.winnerCanvas.transform);
            screenManager.teamWinnerIconRight = Icon("TeamWinnerRight", screenManager.winnerCanvas.transform);
            // The canvas is hidden only after its three icons are made under it, and each icon is
            // already hidden on its own.
            screenManager.winnerCanvas.SetActive(false);
            // The hook sits at (0, 8, 14), above and behind LED panel group 0.
            Parts.Make("CameraHook", null, typeof(CameraHook)).transform.position = new Vector3(0f, 8f, 14f);
            Parts.Make("LedScreenCamera", null, typeof(Camera), typeof(LedScreenCamera));

            // The idol the level spawns from a pickable id (the menus' loader keeps it).
            GameObject idol = Parts.Prefab("Idol", typeof(IdolClient), typeof(SoundPlayer));
            // Parts.Fill runs on the prefab before the loader is handed it, so the spawned idols
            // copy the filled prefab.
            Parts.Fill(idol);
            GameDataLoader.Instance.idolClient = idol;
        }

        /// <summary>
        /// Makes a named child carrying an AnimationSequencerController and gives it the steps in
        /// the order they were passed.
        /// </summary>
        private static AnimationSequencerController Sequence(string name, Transform parent, params AnimationStepBase[] steps)
        {
            AnimationSequencerController sequence = Parts.Make(name, parent, typeof(AnimationSequencerController)).GetComponent<AnimationSequencerController>();
            sequence.animationSteps = steps;
            return sequence;
        }

        /// <summary>
        /// Makes a hidden UI image under the given parent and returns its Image component.
        /// </summary>
        private static Image Icon(string name, Transform parent)
        {
            GameObject icon = Parts.Make(name, parent, typeof(RectTransform), typeof(Image));
            icon.SetActive(false);
            return icon.GetComponent<Image>();
        }

        // What the props show now: tiles, trap door, button, holes, idols, glitching LED panels and the LED screen.
        public static IEnumerable<KeyValuePair<string, string>> States()
        {
            // Passing true includes inactive objects, so fallen tiles, which are switched off, are
            // still reported.
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>(true))
            {
                // Anything under the prefab root, such as the idol prefab, is skipped, so only
                // live props are reported.
                if (b.transform.root == Engine.PrefabRoot)
                {
                    continue;
                }
                switch (b)
                {
                    case FloorTileClient tile:
                        // The checks run in order: inactive is "fallen", then a playing fall is
                        // "falling", then a playing shake or blink is "shaking"; a tile whose
                        // shake and fall both play reports "falling".
                        yield return Pair("tile " + tile.Id, !tile.gameObject.activeSelf ? "fallen" : tile.fallAnimation.IsPlaying ? "falling" : tile.shakeAnimation.IsPlaying || tile.blinkSequence.IsPlaying ? "shaking" : "in place");
                        break;
                    case TrapDoorClient door:
                        // The door's state comes only from the "Closed" bool on its child
                        // Animator.
                        yield return Pair("trap door", door.GetComponentInChildren<Animator>().GetBool("Closed") ? "closed" : "open");
                        break;
                    case ButtonControllerClient button:
                        yield return Pair("button", button.GetComponentInChildren<Animator>().GetBool("Pressed") ? "pressed" : "up");
                        break;
                    case HoleClient hole:
                        List<string> shown = new List<string>();
                        if (hole.flag.activeSelf && hole.flag.transform.localScale.x > 0.1f) shown.Add("flag");
                        if (hole.goalHighlight.activeSelf) shown.Add(hole.goalHighlight.GetComponentInChildren<MeshRenderer>().material.color.a < 1f ? "highlight blinking" : "highlight");
                        if (hole.transform.Find("Signaler/Shield").gameObject.activeSelf) shown.Add("blocked");
                        // With nothing shown the hole reads "open"; with a visible flag and an
                        // active shield it reads "flag, blocked".
                        yield return Pair("hole " + hole.Id, shown.Count == 0 ? "open" : string.Join(", ", shown));
                        break;
                    case IdolClient idol:
                        Vector3 p = idol.transform.position;
                        // Coordinates are rounded with Mathf.Round, which rounds halves to even,
                        // so (1.4, 0.6, -2.5) prints as "at (1, 1, -2)", followed by ", picked"
                        // when the idol is held.
                        yield return Pair("idol " + idol.Id, string.Format(System.Globalization.CultureInfo.InvariantCulture, "at ({0}, {1}, {2}){3}", Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z), idol.picked ? ", picked" : ""));
                        break;
                    case LedPanel panel:
                        // The key joins the group and panel names, for example "led
                        // LedPanelGroup0/LedPanel1".
                        yield return Pair("led " + panel.transform.parent.name + "/" + panel.name, panel.GetComponentInChildren<MeshRenderer>().sharedMaterials[1].GetFloat("Glitch") > 0f ? "glitching" : "still");
                        break;
                    case LedScreenManager screen:
                        // The winner canvas wins over an active cloned rule presentation (printed
                        // under its name without "(Clone)"), then the countdown, then the logo,
                        // and otherwise "blank".
                        yield return Pair("led screen", screen.winnerCanvas.activeSelf ? "winner"
                            : screen.rulePresentation && screen.rulePresentation.gameObject.activeSelf && screen.rulePresentation.name.EndsWith("(Clone)") ? screen.rulePresentation.name.Replace("(Clone)", "")
                            : screen.CountdownText.gameObject.activeSelf ? "countdown" : screen.dralaLioLogo.activeSelf ? "logo" : "blank");
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one key and value pair for States.
        /// </summary>
        private static KeyValuePair<string, string> Pair(string what, string value) => new KeyValuePair<string, string>(what, value);
    }
}
