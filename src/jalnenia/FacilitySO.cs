using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The ranks of one facility, one entry a BoxerTier (index 0 is the starting rank).
    /// </summary>
    [CreateAssetMenu(fileName = "Facility", menuName = "ScriptableObjects/Facility")]
    public class FacilitySO : ScriptableObject
    {
        public FacilityRank[] facilityRank;
    }
}
