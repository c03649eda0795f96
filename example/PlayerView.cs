// The start (the engine's part): what the player prefab and the game data hold for the player's view (animator controller, speed effects, gauge, line and blink settings), as the assets would.
using DralaLio.PlayerComponents;
using UnityEngine;

namespace Example
{
    public static class PlayerView
    {
        // Called once the player prefab is filled (Level.Prefabs) and the game data made (Level.Lobby).
        public static void Build(GameGeneralData general)
        {
            for (int i = 0; i < 4; i++)
            {
                general.speedWaveColors[i] = general.speedTrailColors[i] = general.speedWaveEmission[i] = Color.HSVToRGB(i / 4f, 1f, 1f);
                general.speedWaveMeshes[i] = new Mesh { name = "SpeedWave" + i };
                general.speedWaveScrollSpeeds[i] = i + 1;
            }
            general.shakeOnStunDuration = 0.2f;
            general.shakeOnStunAmplitude = 1f;
            general.shakeOnStunFrequency = 10f;

            GameObject player = Engine.PrefabRoot.Find("Player").gameObject;
            PlayerItemClient item = player.GetComponent<PlayerItemClient>();
            GameObject model = item.model;

            // The model's animator, with the parameters its controller declares.
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Player" };
            foreach (string name in new[] { "Speed", "Chassed", "KickAimSpeed" })
            {
                controller.AddParameter(name, AnimatorControllerParameterType.Float).defaultFloat = name == "KickAimSpeed" ? 1f : 0f;
            }
            foreach (string name in new[] { "Retracted", "Standing", "Rolling", "Stun", "Kick" })
            {
                controller.AddParameter(name, AnimatorControllerParameterType.Bool);
            }
            model.GetComponent<Animator>().runtimeAnimatorController = controller;
            Parts.Set(player.GetComponent<PlayerAnimatorManager>(), "animator", model.GetComponent<Animator>());
            model.AddComponent<PlayerAnimatorEvents>();

            // The body and face turn on their own for the charge spin, while the model keeps the server's rotation.
            Transform spin = Parts.Make("Spin", model.transform).transform;
            model.transform.Find("Body").SetParent(spin, false);
            model.transform.Find("Face").SetParent(spin, false);
            item.modelForSpin = spin.gameObject;

            // The skin and the blink work on the body's material.
            player.GetComponent<PlayerSkinClient>().bodyRenderer = spin.Find("Body").GetComponent<SkinnedMeshRenderer>();
            Parts.Set(player.GetComponent<PlayerSkinClient>(), "testData", null);
            // The flame shows only while burning; the shield sits over the chest.
            item.PlayerFXManager.Flame.gameObject.SetActive(false);
            Parts.Set(item.PlayerFXManager.shield.GetComponent<BoneTracker>(), "offset", new Vector3(0f, 0.5f, 0f));

            // Speed trails and wave, under the model.
            GameObject speed = Parts.Make("SpeedFx", model.transform, typeof(SpeedStateEffects));
            SpeedStateEffects effects = speed.GetComponent<SpeedStateEffects>();
            Parts.Set(effects, "componentManager", item);
            GameObject wave = Parts.Make("speedWave", speed.transform, typeof(MeshRenderer), typeof(MeshFilter));
            wave.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "SpeedWave" } };
            Parts.Set(effects, "speedWave", wave);
            Parts.Fill(effects, speed, new[] { player }, 0);

            // Charge: one second to full charge, the spin from half charge; the gauge grows from 1 to 3.
            PlayerQueueClient queue = player.GetComponent<PlayerQueueClient>();
            Parts.Set(queue, "queueAimCanvas", item.canvas);
            Parts.Set(queue, "maxChargeTime", 1f);
            queue.chargeToStartSpining = 0.5f;
            queue.minSpinSpeed = 360f;
            queue.maxSpinSpeed = 1080f;
            queue.timeToReachMaxSpinSpeed = 1f;
            PlayerCanvas canvas = item.canvas;
            canvas.minChargeHeight = 1f;
            canvas.maxChargeHeight = 3f;
            canvas.minChargeAlpha = 0.3f;
            canvas.maxChargeAlpha = 1f;

            // The face blinks for 0.15 s; the line to the target fades in from 15 units and is solid within 1.5.
            model.GetComponentInChildren<Face>(true).blinkDur = 0.15f;
            PlayerTargetIndicator indicator = player.GetComponentInChildren<PlayerTargetIndicator>(true);
            Parts.Set(indicator, "targetBall", null);
            Parts.Set(indicator, "lineWidth", 0.1f);
            Parts.Set(indicator, "pulseLineWidth", 0.3f);
            Parts.Set(indicator, "minKickDistance", 1.5f);
            indicator.minAlpha = 0.3f;
            indicator.maxAlpha = 1f;
            indicator.minSpacing = 1f;
            indicator.maxSpacing = 3f;
            indicator.dashedLineSpeed = 1f;
        }
    }
}
