using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A member of staff the agency can hire, by name, with portrait.
    /// </summary>
    [CreateAssetMenu(fileName = "Staff", menuName = "ScriptableObjects/Staff")]
    public class StaffSO : ScriptableObject
    {
        public string staffName;
        public Sprite staffSprite;
    }
}
