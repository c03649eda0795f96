/*
 * Spike ball that recolors its spikes by team. UpdateImpactEvent picks team1Mat, team2Mat or, for
 * any other team, neutralTeamMat. It writes that material into the third material slot of
 * spikeBallMesh. The materials array is read, edited and reassigned as a whole.
 */
using DralaLio.Modifiers;
using UnityEngine;

namespace DralaLio.Modifiers
{

    public class DodgeBallClient : SpikeBallClient
    {
        public Material neutralTeamMat;
        public Material team1Mat;
        public Material team2Mat;

        public MeshRenderer spikeBallMesh;
        
        public void UpdateImpactEvent(Team team)
        {
            UpdateMaterial(team);
        }

        void UpdateMaterial(Team team)
        {
            UpdateMaterial(GetMat(team));
        }

        Material GetMat(Team team = Team.NEUTRAL)
        {
            if (team == Team.TEAM1)
            {
                return team1Mat;
            }else if (team == Team.TEAM2)
            {
                return team2Mat;
            }

            return neutralTeamMat;
        }
        
        void UpdateMaterial(Material newMat)
        {
            Material[] mats = spikeBallMesh.materials;
            mats[2] = newMat;
            spikeBallMesh.materials = mats;
        }
    }
}
