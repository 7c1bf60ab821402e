using UnityEngine;

/// <summary>
/// One instance of T: the first one awake, or the one found in the open scenes.
/// </summary>
public abstract class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = Object.FindObjectOfType<T>();
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
            instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
