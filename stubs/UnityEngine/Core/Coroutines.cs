// Stand-in for the Unity engine's coroutines: Coroutine, the yield instructions and the scheduler the frame drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Coroutines.Wait wait;
        internal int resumeFrame;
        internal double resumeTime;
        internal int resumeFixedStep;
        internal Coroutine awaited;
        internal AsyncOperation operation;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.realtimeD + waitTime;
                }
                // The 1e-6 margin lets this stub end the wait up to a microsecond early. Unity
                // compares real time with the target without a margin.
                bool wait = Time.realtimeD + 1e-6 < waitUntil;
                if (!wait)
                {
                    waitUntil = -1;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            waitUntil = -1;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Operation
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static int fixedSteps;
        private static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            while (!c.finished)
            {
                if (c.owner.isDestroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(c);
                    Engine.Report(e);
                    return;
                }
                if (c.finished)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other)
                {
                    if (other.finished)
                    {
                        continue;
                    }
                    c.wait = Wait.Coroutine;
                    c.awaited = other;
                    other.waiters.Add(c);
                    return;
                }
                c.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws)
                {
                    c.wait = Wait.Seconds;
                    c.resumeTime = Time.timeD + ws.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.wait = Wait.EndOfFrame;
                    c.resumeFrame = Engine.InFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                }
                else if (y is WaitForFixedUpdate)
                {
                    c.wait = Wait.FixedUpdate;
                    c.resumeFixedStep = fixedSteps + 1;
                }
                else if (y is AsyncOperation op)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    c.wait = Wait.Operation;
                    c.operation = op;
                }
                else
                {
                    c.wait = Wait.Frame;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            if (c.finished)
            {
                return;
            }
            c.finished = true;
            c.stack.Clear();
            running.Remove(c);
            Coroutine[] waiters = c.waiters.ToArray();
            c.waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.finished && w.awaited == c)
                {
                    w.awaited = null;
                    Step(w);
                }
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            try
            {
                foreach (Coroutine c in running.ToArray())
                {
                    if (c.finished)
                    {
                        continue;
                    }
                    if (c.owner.isDestroyed)
                    {
                        Finish(c);
                        continue;
                    }
                    bool ready;
                    switch (c.wait)
                    {
                        case Wait.Frame:
                            ready = !endOfFrame && Time.frameCount >= c.resumeFrame;
                            break;
                        case Wait.Seconds:
                            ready = !endOfFrame && Time.frameCount >= c.resumeFrame && Time.timeD + 1e-5 >= c.resumeTime;
                            break;
                        case Wait.EndOfFrame:
                            ready = endOfFrame && Time.frameCount >= c.resumeFrame;
                            break;
                        case Wait.Operation:
                            ready = !endOfFrame && c.operation.isDone;
                            break;
                        default:
                            ready = false;
                            break;
                    }
                    if (ready)
                    {
                        Step(c);
                    }
                }
            }
            finally
            {
                inEndOfFrame = false;
            }
        }

        internal static void FixedStep()
        {
            fixedSteps++;
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.finished && c.wait == Wait.FixedUpdate && fixedSteps >= c.resumeFixedStep)
                {
                    Step(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.owner, owner))
            {
                Finish(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && ReferenceEquals(c.root, routine))
                {
                    Finish(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && c.methodName == methodName)
                {
                    Finish(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    Finish(c);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running)
            {
                c.finished = true;
            }
            running.Clear();
            fixedSteps = 0;
        }
    }
}
