// Stand-in for the engine's UnityEngine.Animator and ParticleSystem: nothing is animated or emitted.
namespace UnityEngine
{
    /// <summary>
    /// Plays animation states; here a trigger changes nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        public void SetTrigger(string _name)
        {
        }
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
