// Stand-in for the Unity engine: the non-UI components the game uses. Nothing is drawn or heard:
// Animator remembers its state and parameters, ParticleSystem whether it plays, AudioSource reports
// what it would play on standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        internal float elapsed;
        public float length => 1f;
        public float normalizedTime => elapsed / length;
        public float speed { get; internal set; }
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + (name ?? ""));
        public bool IsName(string n) => n == name || n == "Base Layer." + name;
        public bool IsTag(string tag) => false;
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    /// <summary>Remembers the state played and the parameters set; a state's normalized time runs 1 per second.</summary>
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string state;
        private double stateStart;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => true;
        public int layerCount => 1;

        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = (int)2166136261;
                foreach (var ch in name) h = (h ^ ch) * 16777619;
                lock (names) names[h] = name;
                return h;
            }
        }
        private static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName;
            stateStart = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTimeAsDouble : Time.timeAsDouble) - normalizedTime;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, fixedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, fixedTimeOffset);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var now = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTimeAsDouble : Time.timeAsDouble;
            return new AnimatorStateInfo { name = state, elapsed = (float)((now - stateStart) * speed), speed = speed };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        /// <summary>Stand-in extra: whether SetTrigger(name) was called and not reset.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public bool GetBool(int id) => GetBool(NameOf(id));
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int id) => GetFloat(NameOf(id));
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public int GetInteger(int id) => GetInteger(NameOf(id));
        public void Rebind() { parameters.Clear(); triggers.Clear(); state = null; }
        public void Update(float deltaTime) { }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;
        public bool isEmitting => isPlaying;
        public int particleCount => 0;
        public void Play() => Play(true);
        public void Play(bool withChildren) { isPlaying = true; isPaused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { isPlaying = false; isPaused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Pause(bool withChildren = true) { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        private IEnumerable<ParticleSystem> Children() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }

    /// <summary>Plays nothing: Play/PlayOneShot print what would be heard.</summary>
    public class AudioSource : Behaviour
    {
        private double playStart;
        private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get => playing ? (float)(Time.unscaledTimeAsDouble - playStart) : 0f; set { } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => playing && (loop || clip == null || Time.unscaledTimeAsDouble - playStart < clip.length);

        public void Play() { playing = true; playStart = Time.unscaledTimeAsDouble; Report(clip, volume); }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Report(oneShot, volume * volumeScale);
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void UnPause() => playing = true;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Console.Out.WriteLine("AUDIO: play " + clip?.name);

        private void Report(AudioClip c, float v)
        {
            if (mute) return;
            Console.Out.WriteLine("AUDIO: play " + (c != null ? c.name : "(no clip)") + (loop ? " (loop)" : "") + " volume " + v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Life.FindAll<Camera>(false).Where(c => c.enabled).OrderBy(c => c.CompareTag("MainCamera") ? 0 : 1).FirstOrDefault();
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ViewportToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToViewportPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool simulated { get; set; } = true;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }

    /// <summary>Remembers its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { new AudioMixerGroup { name = subPath, audioMixer = this } };
    }
}
