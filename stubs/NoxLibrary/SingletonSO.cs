using UnityEngine;

// Stands in for NoxLibrary's SingletonSO (the maker's utility library): a settings asset loaded
// once, by its type name, from the game's data.
namespace NoxLibrary
{
    public abstract class SingletonSO<T> : ScriptableObject where T : ScriptableObject
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = Assets.Load<T>(typeof(T).Name);
                return instance;
            }
        }
    }
}
