// Stand-in for the Unity engine: ScriptableObject and the plain asset types (Sprite, textures,
// audio clips, fonts) that the game's data names; missing art is a blank object of that name.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>A new instance; Awake and OnEnable run if the class defines them.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Awaken(so);
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in SafeTypes(asm))
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }

        internal static void Awaken(ScriptableObject so)
        {
            Life.Call(so, "Awake");
            Life.Call(so, "OnEnable");
        }

        internal static Type[] SafeTypes(System.Reflection.Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        public void SetDirty() { }
    }

    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.white;
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        /// <summary>A blank sprite of this name (the stand-in has no art).</summary>
        public Sprite(string name) { this.name = name; }
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);
        public Vector2 pivot { get; private set; } = new Vector2(0.5f, 0.5f);
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source?.name ?? ""; color = source?.color ?? Color.white; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string property, float value) { }
        public void SetColor(string property, Color value) { }
    }

    public class Font : Object { }

    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples => (int)(length * frequency);
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length { get; set; } = 1f; }
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; } = "";
    }
}
