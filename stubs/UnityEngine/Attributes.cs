// Stand-in for the engine's SendMessageOptions, RequireComponent and SerializeField.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Whether a SendMessage without a receiver is an error (the game never asks for one).
    /// </summary>
    public enum SendMessageOptions
    {
        DontRequireReceiver,
    }

    /// <summary>
    /// Names a component the script needs on its object (not enforced here).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type _requiredComponent)
        {
        }
    }

    /// <summary>
    /// Marks a private field as set in the inspector (Instantiate copies it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
