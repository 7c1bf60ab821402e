using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What every scene builder makes: a named child object, a component on a new child, a text.
    /// </summary>
    internal static class SceneParts
    {
        public static GameObject Child(Transform parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Child(parent, name, active).AddComponent<T>();
        }

        public static TMP_Text Text(Transform parent, string name, string text)
        {
            TextMeshProUGUI tmp = Add<TextMeshProUGUI>(parent, name);
            tmp.text = text;
            return tmp;
        }
    }
}
