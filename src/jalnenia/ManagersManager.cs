using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Holds the managers the player can play as (on the App object).
    /// </summary>
    public class ManagersManager : MonoBehaviour
    {
        [SerializeField] private ManagerSO[] managerSO;

        public ManagerSO[] ManagerSO => managerSO;
    }
}
