using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// Makes the button on this object usable only once the listed tutorials are completed;
    /// Recalculate checks again (after a tutorial closes, for instance).
    /// </summary>
    public class ButtonCondition : MonoBehaviour
    {
        [SerializeField] private string[] requiredTutorials = new string[0];

        private void Start()
        {
            Recalculate();
        }

        public void Recalculate()
        {
            Selectable selectable = GetComponent<Selectable>();
            if (selectable == null)
                return;

            bool met = true;
            foreach (string tutorial in requiredTutorials)
                met &= GameData.GetTutorialCompleted(tutorial);
            selectable.interactable = met;
        }
    }
}
