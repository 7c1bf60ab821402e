using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A clinic treatment: the energy it restores, its price and the rank that unlocks it.
    /// </summary>
    [CreateAssetMenu(fileName = "ClinicTreatment", menuName = "ScriptableObjects/Clinic Treatment")]
    public class ClinicTreatmentSO : ScriptableObject
    {
        public string treatmentName;
        public BoxerTier unlockTier;
        public int energyRestore;
        [SerializeField] private int cost;

        public int GetCost() => cost;
    }
}
