using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A manager the player can play as, by name, with portrait.
    /// </summary>
    [CreateAssetMenu(fileName = "Manager", menuName = "ScriptableObjects/Manager")]
    public class ManagerSO : ScriptableObject
    {
        public string managerName;
        public Sprite managerSprite;
    }
}
