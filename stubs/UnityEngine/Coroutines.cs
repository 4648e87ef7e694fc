// Stand-in for UnityEngine (Unity engine): coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Derives from nothing here, unlike Unity, where WaitForSeconds is a YieldInstruction;
    /// Coroutine.BeginWait recognizes it by its own type.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Does not implement IEnumerator here, unlike Unity's CustomYieldInstruction; a yielded
    /// instance is polled through keepWaiting in BeginWait and Step, never pushed as a nested
    /// routine.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>Counts frame time like WaitForSeconds (each frame is 1/60 s; there is no wall clock).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitTime;
        private double waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.now + waitTime;
                }
                if (Time.now + Time.Epsilon < waitUntil)
                {
                    return true;
                }
                waitUntil = -1;
                return false;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    /// <summary>Done on the frame after it was made.</summary>
    public class AsyncOperation
    {
        private readonly int startFrame = Engine.FrameCount;

        /// <summary>
        /// Internal here, so scripts cannot read it, unlike Unity, where AsyncOperation.isDone is
        /// public.
        /// </summary>
        internal bool isDone
        {
            get { return Engine.FrameCount > startFrame; }
        }
    }

    public sealed class Coroutine
    {
        private enum Wait
        {
            Frame,
            Seconds,
            Custom,
            Routine,
            Async
        }

        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> waiters = new List<Coroutine>();
        private Wait wait;
        private object waitObject;
        private int waitFrame;
        private double waitUntil;
        private bool finished;
        private bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            stopped = true;
            Remove();
        }

        private void Remove()
        {
            owner.coroutines.Remove(this);
            Engine.coroutines.Remove(this);
        }

        /// <summary>Called by the frame loop: resumes the routine when what it waits for is over.</summary>
        internal void Step()
        {
            if (stopped || finished || Engine.FrameCount <= waitFrame)
            {
                return;
            }
            bool ready;
            switch (wait)
            {
                case Wait.Seconds:
                    ready = Time.now + Time.Epsilon >= waitUntil;
                    break;
                case Wait.Custom:
                    ready = !((CustomYieldInstruction)waitObject).keepWaiting;
                    break;
                case Wait.Async:
                    ready = ((AsyncOperation)waitObject).isDone;
                    break;
                case Wait.Routine:
                    ready = false;
                    break;
                default:
                    ready = true;
                    break;
            }
            if (ready)
            {
                Advance();
            }
        }

        /// <summary>Runs the routine until it yields something that makes it wait, or ends.</summary>
        internal void Advance()
        {
            while (!stopped)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (stopped)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                if (BeginWait(top.Current))
                {
                    return;
                }
            }
        }

        /// <summary>False when the yielded value needs no waiting (the routine goes on at once).</summary>
        private bool BeginWait(object value)
        {
            waitObject = value;
            waitFrame = Engine.FrameCount;
            switch (value)
            {
                case WaitForSeconds seconds:
                    wait = Wait.Seconds;
                    waitUntil = Time.now + seconds.seconds;
                    return true;
                case CustomYieldInstruction custom:
                    wait = Wait.Custom;
                    return custom.keepWaiting;
                case Coroutine routine:
                    if (routine.finished)
                    {
                        return false;
                    }
                    wait = Wait.Routine;
                    routine.waiters.Add(this);
                    return true;
                case AsyncOperation:
                    wait = Wait.Async;
                    return true;
                case IEnumerator nested:
                    stack.Push(nested);
                    return false;
                default:
                    wait = Wait.Frame;
                    return true;
            }
        }

        private void Finish()
        {
            finished = true;
            Remove();
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.stopped)
                {
                    waiter.Advance();
                }
            }
            waiters.Clear();
        }
    }
}
