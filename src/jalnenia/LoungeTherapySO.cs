using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A lounge therapy: the stress it takes away, its price and the rank that unlocks it.
    /// </summary>
    [CreateAssetMenu(fileName = "LoungeTherapy", menuName = "ScriptableObjects/Lounge Therapy")]
    public class LoungeTherapySO : ScriptableObject
    {
        public string therapyName;
        public BoxerTier unlockTier;
        public int stressReduce;
        [SerializeField] private int cost;

        public int GetCost() => cost;
    }
}
