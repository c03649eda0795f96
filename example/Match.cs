// The start (the engine's part): the pickables' prefabs the level spawns from snapshots (idol, ghost), as the lobby's GameDataLoader holds them, and the print of the balls and pickables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DralaLio.BallComponent;
using UnityEngine;

namespace Example
{
    public static class Match
    {
        public static void Pickables(GameDataLoader loader)
        {
            loader.idolClient = Parts.Prefab("Idol", typeof(IdolClient), typeof(SoundPlayer));
            loader.jinxClient = Parts.Prefab("JinxGhost", typeof(JinxGhostClient), typeof(TrailRenderer), typeof(SoundPlayer));
            // The ghost's trail is the TrailRenderer on its own prefab.
            loader.jinxClient.GetComponent<JinxGhostClient>().trail = loader.jinxClient.GetComponent<TrailRenderer>();
            Parts.Fill(loader.idolClient, loader.jinxClient);
        }

        // The players' teams and the tie-break's players, each ball by id (its position, model and materials, or "released"
        // once back in the pool), each pickable, the camera's state and each player's target line.
        public static void Print(LevelManagerClient level, Action<string, string> show)
        {
            foreach (PlayerClient player in level.PlayersMatch)
            {
                // Players with no team are left out.
                if (player.Team != Team.None)
                {
                    show(player.Name + " team", player.Team + " (team id " + player.SetupData.teamSetupData.teamId + ")");
                }
            }
            if (level.isTieBreaker)
            {
                show("tie-break between", string.Join(", ", level.FilteredPlayerForTieBreak().Select(p => p.Name)));
            }
            // Pooled balls, inactive ones included, are shown as released first. A ball that is
            // also in Balls is then shown with its position under the same key.
            foreach (BallItemClient pooled in level.GetComponentsInChildren<BallItemClient>(true))
            {
                show("ball " + pooled.Id, "released");
            }
            foreach (KeyValuePair<byte, BallItemClient> ball in level.Balls)
            {
                Renderer model = ball.Value.model.GetComponent<Renderer>();
                show("ball " + ball.Key, At(ball.Value.transform.position) + ", " + model.name + " (" + string.Join(", ", model.sharedMaterials.Select(m => m.name)) + ")");
            }
            foreach (KeyValuePair<byte, PickableObjectClient> pickable in level.Pickables)
            {
                show("pickable " + pickable.Key + " (" + PickabaleIdGenerator.GetType(pickable.Key) + ")", At(pickable.Value.transform.position));
            }
            CameraStateController camera = CameraStateController.Instance;
            if (camera)
            {
                AnimatorStateInfo state = camera.Animator.GetCurrentAnimatorStateInfo(0);
                // Picks the first of the three state names that the animator's current state on
                // layer 0 matches, or null when none does.
                string name = new[] { "fullIslandStateName", "ledScreenCameraStateName", "playerCloseUpStateName" }.Select(f => End.Get<string>(camera, f)).FirstOrDefault(state.IsName);
                // A close-up also names what its camera follows.
                show("camera", name == null ? "-" : name == End.Get<string>(camera, "playerCloseUpStateName") ? name + " on " + camera.closeUpCam.Follow.name : name);
            }
            foreach (PlayerItemClient item in level.PlayersItem)
            {
                Transform target = End.Get<Transform>(item.PlayerTargetIndicator, "targetBall");
                // Prints "off" when the line is disabled or has no target ball.
                show(item.name + " target line", item.PlayerTargetIndicator.GetComponent<Shapes.Line>().enabled && target ? "to " + target.name + " " + At(target.position) : "off");
            }
        }

        private static string At(Vector3 p)
        {
            // Each axis is rounded to a whole unit. Mathf.Round takes halves to the even number,
            // so (1.4, -0.6, 2.5) prints "at (1, -1, 2)".
            return string.Format(CultureInfo.InvariantCulture, "at ({0}, {1}, {2})", (int)Mathf.Round(p.x), (int)Mathf.Round(p.y), (int)Mathf.Round(p.z));
        }
    }
}
