// Stand-in for the engine's 2D physics components: Collider2D, BoxCollider2D and Rigidbody2D. Only trigger
// entry is simulated (Engine.Step sends OnTriggerEnter2D when two boxes start to overlap).
namespace UnityEngine
{
    /// <summary>
    /// A 2D collider.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// A box collider centred on the object's position; size in world units, scaled by the object's scale.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    /// <summary>
    /// Makes the colliders of its object (and children) take part in trigger checks with other colliders.
    /// </summary>
    public class Rigidbody2D : Component
    {
    }
}
