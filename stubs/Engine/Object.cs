// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object.
// A destroyed object compares equal to null and tests false, as in the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        internal bool destroyed;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        private string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null, bNull = b is null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            Life.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => Life.DestroyNow(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Life.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.sceneData = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (T)Cloner.Clone(original, null);
            Cloner.Place(copy, position, rotation);
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Cloner.Clone(original, parent);
            Cloner.Place(copy, position, rotation);
            return copy;
        }

        public static T FindObjectOfType<T>() => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) => Life.FindAll<T>(includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Life.FindAll(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) => Life.FindAll<T>(includeInactive).ToArray();
        public static Object[] FindObjectsOfType(Type type) => Life.FindAll(type, false).ToArray();
        public static T FindFirstObjectByType<T>() => FindObjectOfType<T>(false);
        public static T FindAnyObjectByType<T>() => FindObjectOfType<T>(false);
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
