// Stand-in for the engine's UnityEngine.Animator and ParticleSystem: nothing is animated or emitted.
namespace UnityEngine
{
    /// <summary>
    /// Plays animation states; here it only remembers the last trigger set.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>The last trigger passed to SetTrigger (for the host and tests).</summary>
        public string LastTrigger { get; private set; }

        public void SetTrigger(string _name) => LastTrigger = _name;
    }

    /// <summary>
    /// Emits particles; nothing is emitted.
    /// </summary>
    public class ParticleSystem : Component
    {
        public void Play(bool _withChildren)
        {
        }
    }
}
