// The start (the engine's part): what the level scene and the prefabs hold for the crowd, the camera, the level sound and the small parts (stands, camera rig, lawn, glyphs, link button, FX prefabs).
using Cinemachine;
using DralaLio.BallComponent;
using DralaLio.CameraComponents;
using DralaLio.UI;
using EpicToonFX;
using MoreMountains.FeedbacksForThirdParty;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class CrowdCameraSound
    {
        public const string Url = "https://example.org/";

        // The prefab parts: a spectator's clips, skins, cheers, turn speed and hand props; a trail on each ball.
        public static void Prefabs()
        {
            Spectator spectator = Engine.PrefabRoot.Find("Spectator").GetComponent<Spectator>();
            SpectatorsData data = ScriptableObject.CreateInstance<SpectatorsData>();
            data.idleAnimationClips = new System.Collections.Generic.List<AnimationClip> { new AnimationClip { name = "Idle" } };
            data.cheerAnimationClips = new System.Collections.Generic.List<AnimationClip> { new AnimationClip { name = "Cheer" } };
            data.spectatorSkins = new System.Collections.Generic.List<PlayerSetupData> { ScriptableObject.CreateInstance<PlayerSetupData>() };
            data.spectatorSkins[0].texture = Parts.Texture();
            Parts.Set(spectator, "data", data);
            Parts.Set(spectator, "cheerAnimationnames", new System.Collections.Generic.List<string> { "Cheer", "Clap" });
            Parts.Set(spectator, "maxTurnSpeed", 180f);
            Parts.Set(spectator, "handProps", new System.Collections.Generic.List<GameObject> { Parts.Prefab("Flag") });
            Parts.Set(spectator, "handPropChance", 100f);
            Face face = spectator.GetComponentInChildren<Face>(true);
            foreach (string id in new[] { "Smiling_01", "Smiling_02", "Scared_01", "Scared_02", "Angry_01", "Ko_01", "Blinking_02" })
            {
                face.faceBank.eyesTextures[id] = face.faceBank.mouthTextures[id] = Parts.Texture();
            }

            foreach (Transform prefab in Engine.PrefabRoot)
            {
                if (prefab.GetComponent<BallItemClient>())
                {
                    Parts.Make("Trail", prefab, typeof(TrailOrientation));
                }
            }
        }

        // The level scene's parts, made before the start fills the blank fields.
        public static void Scene(GameObject levelManager)
        {
            Stands(levelManager.GetComponentInChildren<CrowdManager>());
            CameraRig();

            // Level sound: the shared stingers.
            GameGeneralData general = GameType.Instance.gameGeneralData;
            general.japaneseStartSoundEvent = "event:/GameGeneralData/japaneseStartSoundEvent";
            general.normalEndSoundEvent = "event:/GameGeneralData/normalEndSoundEvent";
            general.japaneseEndSoundEvent = "event:/GameGeneralData/japaneseEndSoundEvent";

            // Hot potato FX prefabs: the lightning that follows the struck player, the zap between two players.
            if (!general.lightningStrike)
            {
                general.lightningStrike = Parts.Prefab("LightningStrike", typeof(LightningFollow));
            }
            if (!general.staticZap)
            {
                general.staticZap = Parts.Prefab("StaticZap", typeof(StaticZap));
            }

            // Scene FX: a spinning ring, and the lawn built from its density map (left half grass, right half bare).
            Parts.Make("SpinningRing", null, typeof(ETFXRotation)).GetComponent<ETFXRotation>().rotateVector = new Vector3(0f, 90f, 0f);
            GameObject lawn = Parts.Make("Lawn", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(GrassInstancer));
            lawn.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Grass" } };
            Mesh blade = new Mesh { name = "Blade" };
            blade.vertices = new[] { new Vector3(-0.05f, 0f, 0f), new Vector3(0.05f, 0f, 0f), new Vector3(0f, 0f, 0.3f) };
            blade.triangles = new[] { 0, 1, 2 };
            Texture2D density = new Texture2D(4, 1) { wrapMode = TextureWrapMode.Clamp };
            density.SetPixels(new[] { Color.white, Color.white, Color.black, Color.black });
            density.Apply();
            GrassInstancer grass = lawn.GetComponent<GrassInstancer>();
            Parts.Set(grass, "grassMesh", blade);
            Parts.Set(grass, "grassDensity", 2f);
            Parts.Set(grass, "zoneSize", new Vector2(10f, 6f));
            Parts.Set(grass, "densityMap", density);
            Parts.Set(grass, "displacementTextureResolution", 4);
            Parts.Set(grass, "displacers", new System.Collections.Generic.List<Transform>());

            // The pause menu: the four button glyphs (one shared glyph turned on Switch) and a link button.
            Transform menu = Object.FindObjectOfType<UIManager>().GetComponentInChildren<PauseManager>(true).multiplayerMenu.transform;
            foreach (ButtonIconRotator.buttons button in System.Enum.GetValues(typeof(ButtonIconRotator.buttons)))
            {
                GameObject glyph = Parts.Make("Glyph" + button, menu, typeof(RectTransform), typeof(Image), typeof(Shadow));
                glyph.AddComponent<ButtonIconRotator>().targetButton = button;
            }
            GameObject link = Parts.Make("LinkButton", menu, typeof(RectTransform), typeof(Image), typeof(Button), typeof(OpenURL));
            link.GetComponent<OpenURL>().url = Url;
            link.GetComponent<Button>().onClick.AddListener(link.GetComponent<OpenURL>().OpenUrl);
        }

        // Two stands of four seats, north and south of the arena, facing it.
        private static void Stands(CrowdManager crowd)
        {
            GameObject stands = Parts.Make("Stands", crowd.transform);
            for (int side = 0; side < 2; side++)
            {
                GameObject area = Parts.Make("Stand" + (side + 1), stands.transform);
                area.transform.position = new Vector3(0f, 1f, side == 0 ? 9f : -9f);
                area.transform.rotation = Quaternion.Euler(0f, side == 0 ? 180f : 0f, 0f);
                for (int seat = 0; seat < 4; seat++)
                {
                    Parts.Make("Seat" + (seat + 1), area.transform, typeof(SpectatorLocation)).transform.localPosition = new Vector3(seat * 2f - 3f, 0f, 0f);
                }
                // The stand gathers its seats when it wakes.
                area.AddComponent<SpectatorArea>();
            }
            Parts.Set(crowd, "areasContainingTransforms", new System.Collections.Generic.List<Transform> { stands.transform });
        }

        // The camera rig: a virtual camera with its controller, confiner and shaker, the players' target group it follows,
        // a close-up camera, the brain on the main camera, the post-process transition, the LED screen camera and its hook.
        private static void CameraRig()
        {
            GameObject rig = Parts.Make("CameraRig", null, typeof(Animator), typeof(CameraStateController), typeof(PostProcessTransition));
            rig.GetComponent<PostProcessTransition>().duration = 1f;
            GameObject vcam = Parts.Make("VirtualCamera", rig.transform, typeof(CinemachineVirtualCamera), typeof(CinemachineConfiner), typeof(CinemachineCameraController), typeof(MMCinemachineCameraShaker));
            vcam.transform.position = new Vector3(0f, 15f, -12f);
            GameObject group = Parts.Make("PlayersGroup", rig.transform, typeof(CinemachineTargetGroup), typeof(MultiplayerCameraGroupTargetDralaLio));
            group.GetComponent<MultiplayerCameraGroupTargetDralaLio>().TargetCamera = vcam.GetComponent<CinemachineVirtualCamera>();
            CameraStateController states = rig.GetComponent<CameraStateController>();
            states.cameraShake = vcam.GetComponent<MMCinemachineCameraShaker>();
            states.closeUpCam = Parts.Make("CloseUpCamera", rig.transform, typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
            Parts.Set(states, "fullIslandStateName", "FullIsland");
            Parts.Set(states, "ledScreenCameraStateName", "LedScreen");
            Parts.Set(states, "playerCloseUpStateName", "PlayerCloseUp");

            GameObject main = UnityEngine.Camera.main.gameObject;
            main.AddComponent<CinemachineBrain>();
            main.AddComponent<CinemachineBrainController>();
            main.AddComponent<CameraAudioListener>();

            Parts.Make("CameraHook", null, typeof(CameraHook)).transform.position = new Vector3(0f, 20f, 0f);
            Parts.Make("LedScreenCamera", null, typeof(LedScreenCamera));
        }
    }
}
