// Stand-in for the engine's coroutine types: YieldInstruction, Coroutine and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of the values a coroutine yields to tell the engine when to resume it.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine waitFor;
        internal double resumeAt = -1;
        internal int lastFrame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// Resumes the coroutine after that many seconds of scaled time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float _seconds)
        {
            seconds = _seconds;
        }
    }
}
