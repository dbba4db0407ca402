// Stand-in for the engine's UnityEngine.MonoBehaviour: the base of scripts, which receive the engine's
// messages (Awake, OnEnable, Start, Update, ...) by name and run coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A script component. Messages are found by name, private and inherited ones included.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool startQueued;
        private Engine.Messages messagesValue;

        internal Engine.Messages messages => messagesValue ??= Engine.MessagesOf(GetType());

        /// <summary>Starts a coroutine; it runs up to its first yield before this returns.</summary>
        public Coroutine StartCoroutine(IEnumerator _routine) => Engine.StartRoutine(this, _routine, null);

        /// <summary>Starts the IEnumerator method of that name (any visibility) as a coroutine.</summary>
        public Coroutine StartCoroutine(string _methodName) =>
            Engine.StartRoutine(this, (IEnumerator)Engine.FindMethod(GetType(), _methodName, 0).Invoke(this, null), _methodName);

        /// <summary>Stops the coroutines of this script that were started by that method name.</summary>
        public void StopCoroutine(string _methodName)
        {
            foreach (Coroutine c in Engine.routines.ToArray())
                if (c.owner == this && c.methodName == _methodName) c.done = true;
        }

        public void StopCoroutine(Coroutine _routine)
        {
            if (_routine != null && _routine.owner == this) _routine.done = true;
        }

        public void StopAllCoroutines() => Engine.StopRoutines(this);
    }
}
