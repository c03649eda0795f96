// Stand-in for BrunoMikoski.AnimationSequencer's controller: Play runs its steps on a time line (appended steps one after another, joined steps together) on scaled or unscaled time; IsPlaying is true meanwhile.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrunoMikoski.AnimationSequencer
{
    public class AnimationSequencerController : MonoBehaviour
    {
        private class Entry
        {
            public AnimationStepBase Step;
            public float Start;
            public float End;
            public bool Begun;
            public bool Ended;
        }

        private static readonly List<AnimationSequencerController> playing = new List<AnimationSequencerController>();
        private static SequencerRunner runner;

        public AnimationStepBase[] animationSteps = new AnimationStepBase[0];
        public int Loops;

        private readonly List<Entry> entries = new List<Entry>();
        private float elapsed;
        private float totalDuration;
        private int loopsLeft;
        private int generation;
        private bool isPlaying;
        private Action onComplete;

        static AnimationSequencerController()
        {
            Engine.OnReset += () =>
            {
                playing.Clear();
                runner = null;
            };
        }

        public bool IsPlaying => isPlaying;
        public bool TimeScaleIndependent { get; private set; }
        public float PlayingTime => elapsed;
        public float TotalDuration => totalDuration;

        public virtual void Play(Action onCompleteCallback = null)
        {
            Kill(false);
            onComplete = onCompleteCallback;
            loopsLeft = Loops;
            isPlaying = true;
            if (!runner)
            {
                GameObject host = new GameObject("Animation Sequencer Runner");
                DontDestroyOnLoad(host);
                runner = host.AddComponent<SequencerRunner>();
            }
            playing.Add(this);
            StartLoop();
        }

        public virtual void Kill(bool complete = false)
        {
            if (!isPlaying)
            {
                return;
            }
            if (complete)
            {
                Complete();
                return;
            }
            generation++;
            foreach (Entry entry in entries)
            {
                if (entry.Begun && !entry.Ended)
                {
                    entry.Step.Stop();
                }
            }
            Stop();
        }

        public virtual void Complete()
        {
            if (!isPlaying)
            {
                return;
            }
            loopsLeft = 0;
            Advance(float.PositiveInfinity);
        }

        public virtual void SetTimeScaleIndependent(bool independent)
        {
            TimeScaleIndependent = independent;
        }

        public bool TryGetStepWithName(string stepName, out AnimationStepBase result)
        {
            foreach (AnimationStepBase step in animationSteps)
            {
                if (step != null && step.Name == stepName)
                {
                    result = step;
                    return true;
                }
            }
            result = null;
            return false;
        }

        internal void Tick()
        {
            Advance(TimeScaleIndependent ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        private void StartLoop()
        {
            entries.Clear();
            elapsed = 0f;
            float sequenceEnd = 0f;
            float lastStart = 0f;
            foreach (AnimationStepBase step in animationSteps)
            {
                if (step == null)
                {
                    continue;
                }
                float start = (step.FlowType == FlowType.Join ? lastStart : sequenceEnd) + Mathf.Max(0f, step.Delay);
                float end = start + Mathf.Max(0f, step.Duration);
                entries.Add(new Entry { Step = step, Start = start, End = end });
                lastStart = start;
                sequenceEnd = Mathf.Max(sequenceEnd, end);
            }
            totalDuration = sequenceEnd;
            Advance(0f);
        }

        private void Advance(float deltaTime)
        {
            int current = generation;
            elapsed += deltaTime;
            foreach (Entry entry in entries.ToArray())
            {
                if (!entry.Begun && elapsed >= entry.Start)
                {
                    entry.Begun = true;
                    entry.Step.Begin(this);
                    if (current != generation)
                    {
                        return;
                    }
                }
                if (entry.Begun && !entry.Ended && elapsed >= entry.End)
                {
                    entry.Ended = true;
                    entry.Step.Finish();
                }
            }
            if (elapsed < totalDuration)
            {
                return;
            }
            // Unlike DOTween's SetLoops, which counts every cycle played, Loops here counts
            // repeats after the first play: Loops 2 runs the steps three times, and a negative
            // value repeats until stopped.
            if (loopsLeft != 0 && totalDuration > 0f && !float.IsInfinity(elapsed))
            {
                if (loopsLeft > 0)
                {
                    loopsLeft--;
                }
                StartLoop();
                return;
            }
            generation++;
            Action callback = onComplete;
            Stop();
            callback?.Invoke();
        }

        private void Stop()
        {
            isPlaying = false;
            onComplete = null;
            playing.Remove(this);
        }

        protected virtual void OnDestroy()
        {
            Kill(false);
        }

        internal static void TickAll()
        {
            foreach (AnimationSequencerController controller in playing.ToArray())
            {
                if (!controller)
                {
                    playing.Remove(controller);
                }
                else if (controller.isPlaying && playing.Contains(controller))
                {
                    controller.Tick();
                }
            }
        }
    }

    public class SequencerRunner : MonoBehaviour
    {
        private void Update()
        {
            AnimationSequencerController.TickAll();
        }
    }
}
