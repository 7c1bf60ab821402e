// Stand-in for the Unity engine: components that draw nothing. Animator remembers its parameters;
// Camera.main is the first active camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        public void Play(string stateName) { }
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity's Camera.main only takes a camera tagged MainCamera; here any camera found counts,
        /// whatever its tag.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
