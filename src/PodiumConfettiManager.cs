/*
 * Plays podium confetti in a repeating sequence, one group of particle systems per placed player,
 * and recolours the groups. The four serialized lists are gathered into confettis on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PodiumConfettiManager : MonoBehaviour
{
    public List<ParticleSystem> confettis1;
    public List<ParticleSystem> confettis2;
    public List<ParticleSystem> confettis3;
    public List<ParticleSystem> confettis4;
    public List<List<ParticleSystem>> confettis;

    public float startDelay = 1.5f;
    public float[] delaysInSequence = new float[3];
    public float delayBetweenSequences = 2;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void playConfettiSequence(int playerCount)
    {
        StartCoroutine(confettiSequence(playerCount));
    }

    IEnumerator confettiSequence(int playerCount)
    {
        // Then repeats forever: with 3 players it plays groups 0, 1 and 2, waits
        // delaysInSequence[0] and [1] between them, and waits delayBetweenSequences after the
        // last.
        yield return new WaitForEndOfFrame();
        while (true)
        {
            for (int i = 0; i < playerCount; i++)
            {
                foreach (ParticleSystem confetti in GetConfettis()[i])
                {
                    confetti.Play();
                }
                if(i != playerCount - 1)
                {
                    yield return new WaitForSeconds(delaysInSequence[i]);
                }
                
            }

            yield return new WaitForSeconds(delayBetweenSequences);
        }
    }

    List<List<ParticleSystem>> GetConfettis()
    {
        // Built on the first call and reused afterwards.
        return confettis ??= new List<List<ParticleSystem>>() { confettis1, confettis2, confettis3, confettis4 };
    }

    public void SetConfettiColors(Color[] colors)
    {
        //set only a few
        for(int i = 0; i < colors.Length; i++)
        {
            // Colors beyond the four groups are ignored.
            if (i >= GetConfettis().Count)
            {
                break;
            }
            foreach (ParticleSystem confetti in GetConfettis()[i])
            {
                var main = confetti.main;
                main.startColor = colors[i];
            }
        }
        //set the remaining ones with wrap
        for (int i = colors.Length; i < GetConfettis().Count; i++)
        {
            foreach (ParticleSystem confetti in GetConfettis()[i])
            {
                var main = confetti.main;
                // The index wraps: with 2 colors, group 2 gets colors[0] and group 3 gets
                // colors[1].
                main.startColor = colors[i % colors.Length];
            }
        }
    }
}
