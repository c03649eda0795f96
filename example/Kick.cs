// The start (the engine's part): what the kick and ball jobs need in the prefabs and the level: the balls' parts, the spawn pads with their tubes, the camera's shake and zoom listeners, the players' pads.
using BrunoMikoski.AnimationSequencer;
using DralaLio.BallComponent;
using DralaLio.Modifiers;
using DralaLio.UI;
using FSG.MeshAnimator.ShaderAnimated;
using MoreMountains.FeedbacksForThirdParty;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Kick
    {
        // A ball prefab's parts (before Parts.Fill): owner tint, the plain model (tinted) and the spike model (three
        // material slots), target ring, FX, trail, sounds; spikes on the spike and dodge balls, the timer on the timer ball.
        public static void Ball(GameObject ball, PreSpawnBallType type)
        {
            BallItemClient item = ball.GetComponent<BallItemClient>();
            bool spiked = type == PreSpawnBallType.SpikeBall || type == PreSpawnBallType.DodgeBall;
            ball.AddComponent<BallOwnerClient>();
            ModelHolderManager models = item.ModelHolderManager = ball.AddComponent<ModelHolderManager>();
            models.neutralModel = Holder<ModelHolder_Rainbow>(item.model, 1);
            models.spikeModel = Holder<ModelHolder_Spike>(Parts.Make("SpikeModel", ball.transform, typeof(MeshRenderer)), 3);
            models.currentModel = spiked ? (ModelHolder)models.spikeModel : models.neutralModel;
            models.neutralModel.gameObject.SetActive(!spiked);
            models.spikeModel.gameObject.SetActive(spiked);
            item.model = models.currentModel.gameObject;
            if (spiked)
            {
                // A spiked ball holds no plain model to go back to.
                models.neutralModel = null;
            }
            BallRing ring = Parts.Make("Ring", ball.transform, typeof(RectTransform), typeof(BallRing)).GetComponent<BallRing>();
            GameObject circle = Parts.Make("Circle", ring.transform, typeof(RectTransform), typeof(Image));
            Parts.Set(ring, "ring", circle.GetComponent<Image>());
            Parts.Set(ring, "showSequencer", Sequencer(ring.gameObject, circle, true));
            Parts.Set(ring, "hideSequencer", Sequencer(ring.gameObject, circle, false));
            Parts.Make("Fx", ball.transform, typeof(BallFXManager));
            Parts.Make("Trail", ball.transform, typeof(TrailOrientation));
            BallSoundManager sound = Parts.Make("Sound", ball.transform, spiked ? typeof(SpikeBallSoundManager) : typeof(BallSoundManager), typeof(SoundPlayer)).GetComponent<BallSoundManager>();
            sound.currentSpeedName = "Speed";
            sound.isDeployName = sound.isDeployWallCollisionName = "Deploy";
            sound.impactForceWallName = sound.impactForceBallName = "Force";
            if (spiked)
            {
                GameObject spikes = Parts.Make("Spikes", ball.transform, type == PreSpawnBallType.DodgeBall ? typeof(DodgeBallClient) : typeof(SpikeBallClient));
                if (spikes.GetComponent<DodgeBallClient>() is DodgeBallClient dodge)
                {
                    dodge.spikeBallMesh = (MeshRenderer)models.spikeModel.meshRenderer;
                }
            }
            if (type == PreSpawnBallType.TimerExploseBall)
            {
                ball.AddComponent<TimerExploseBallClient>().meshRenderer = (MeshRenderer)models.neutralModel.meshRenderer;
            }
        }

        // The player prefab's kick hint and ball arrow (after Parts.Fill): their show and hide animations show and hide them.
        public static void Player(GameObject player)
        {
            KickButton button = player.GetComponent<PlayerKickClient>().kickButton;
            GameObject prompt = Parts.Make("Prompt", button.transform, typeof(RectTransform), typeof(Image));
            prompt.SetActive(false);
            button.showKickButtonSequencer = Sequencer(button.gameObject, prompt, true);
            button.hideKickButtonSequencer = Sequencer(button.gameObject, prompt, false);
            BallIndicatorUI arrow = player.GetComponentInChildren<BallIndicatorUI>(true);
            GameObject icon = Parts.Make("Arrow", arrow.transform, typeof(RectTransform), typeof(Image));
            Parts.Set(arrow, "indicatorIcon", icon.GetComponent<Image>());
            Parts.Set(arrow, "showIcon", Sequencer(arrow.gameObject, icon, true));
            Parts.Set(arrow, "hideIcon", Sequencer(arrow.gameObject, icon, false));
        }

        // The level's part (before Parts.Fill): two spawn pads with their tubes (one model per ball type and the player
        // model), the camera's shake and zoom listeners, the shake strength, the ball physics the ball sounds scale by,
        // and a pad for each player's device.
        public static void Arena(GameObject manager)
        {
            BallSpawnerManagerClient spawners = manager.GetComponentInChildren<BallSpawnerManagerClient>();
            System.Collections.Generic.List<BallSpawnerClient> list = new System.Collections.Generic.List<BallSpawnerClient>();
            for (byte i = 0; i < 2; i++)
            {
                BallSpawnerClient spawner = Parts.Make("Spawner" + (i + 1), spawners.transform, typeof(BallSpawnerClient), typeof(SoundPlayer)).GetComponent<BallSpawnerClient>();
                spawner.transform.position = new Vector3(i == 0 ? -6f : 6f, 0f, 4f);
                spawner.Id = i;
                spawner.shaderAnimator = Parts.Make("Pad", spawner.transform, typeof(MeshRenderer), typeof(ShaderMeshAnimator)).GetComponent<ShaderMeshAnimator>();
                spawner.shaderAnimator.meshRenderer = spawner.shaderAnimator.GetComponent<MeshRenderer>();
                Parts.Set(spawner, "loadAnimName", "Load");
                Parts.Set(spawner, "loadAnimTime", 0.5f);
                Parts.Set(spawner, "fireAnimName", "Fire");
                Parts.Set(spawner, "fireAnimTime", 0.5f);
                spawner.padColorOn = Color.cyan;
                spawner.padColorOff = Color.black;
                BallInTube tube = Parts.Make("Tube", spawner.transform, typeof(BallInTube)).GetComponent<BallInTube>();
                GameObject holder = Parts.Make("Balls", tube.transform);
                BallTypeModelDictionary perType = new BallTypeModelDictionary();
                foreach (PreSpawnBallType type in System.Enum.GetValues(typeof(PreSpawnBallType)))
                {
                    perType[type] = Holder<ModelHolder_Rainbow>(Parts.Make(type.ToString(), holder.transform, typeof(MeshRenderer)), 1);
                }
                Parts.Set(tube, "ballModelPerType", perType);
                Parts.Set(tube, "ballsModelHolder", holder);
                Parts.Set(tube, "parentTransform", spawner.transform);
                Parts.Set(tube, "ballSpawner", spawner);
                spawner.ballsInTube = tube;
                Parts.Set(tube, "playerModel", Holder<PlayerModelHolder>(Parts.Make("Player", tube.transform, typeof(MeshRenderer)), 1));
                Parts.Make("Animation", spawner.transform, typeof(SpawnerAnimatorLink)).GetComponent<SpawnerAnimatorLink>().spawner = spawner;
                list.Add(spawner);
            }
            Parts.Set(spawners, "ballSpawners", list);

            Camera.main.gameObject.AddComponent<MMCinemachineCameraShaker>();
            Camera.main.gameObject.AddComponent<MMCinemachineZoom>();
            GameGeneralData general = GameType.Instance.gameGeneralData;
            general.shakeOnStunDuration = 0.3f;
            general.shakeOnStunAmplitude = 2f;
            general.shakeOnStunFrequency = 3f;
            GameType.Instance.gamePhysicData = GameType.Instance.gamePhysicData ? GameType.Instance.gamePhysicData : ScriptableObject.CreateInstance<GamePhysicData>();

            foreach (PlayerMatchInfo info in MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos)
            {
                Player device = ReInput.players.GetPlayer(info.InputId);
                if (device.controllers.joystickCount == 0)
                {
                    device.controllers.AddController(new Joystick(info.InputId, "Pad " + (info.InputId + 1)), true);
                }
            }
        }

        // An animation on a new child of holder that shows or hides target.
        private static AnimationSequencerController Sequencer(GameObject holder, GameObject target, bool show)
        {
            AnimationSequencerController sequencer = Parts.Make(show ? "Show" : "Hide", holder.transform, typeof(AnimationSequencerController)).GetComponent<AnimationSequencerController>();
            sequencer.animationSteps = new AnimationStepBase[] { new GameObjectAnimationStep { Target = target, Active = show } };
            return sequencer;
        }

        // A model holder on obj, its renderer holding the given number of material slots.
        private static T Holder<T>(GameObject obj, int slots) where T : ModelHolder
        {
            T holder = obj.AddComponent<T>();
            holder.meshRenderer = obj.GetComponent<MeshRenderer>();
            Material[] materials = new Material[slots];
            for (int i = 0; i < slots; i++)
            {
                materials[i] = new Material(Shader.Find("Standard")) { name = obj.name + i };
            }
            holder.meshRenderer.sharedMaterials = materials;
            holder.originalMaterial = materials[0];
            return holder;
        }
    }
}
