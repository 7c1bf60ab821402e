using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Holds the staff the agency can hire (on the App object) and prices their contracts.
    /// </summary>
    public class StaffsManager : MonoBehaviour
    {
        // Monthly cost of one member of staff, by the agency's highest boxer rank.
        private static readonly int[] monthlyCosts = { 300, 500, 800, 1200, 1800, 2500 };

        [SerializeField] private StaffSO[] staffSO;

        public StaffSO[] StaffSO => staffSO;

        public static int StaffMonthlyCost(BoxerTier rank)
        {
            return monthlyCosts[(int)rank];
        }
    }
}
