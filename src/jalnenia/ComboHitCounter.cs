using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Counts a boxer's landed punches in a row; taking a hit breaks the combo. Shown from two
    /// hits on.
    /// </summary>
    public class ComboHitCounter : MonoBehaviour
    {
        [SerializeField] private TMP_Text counterText;

        public int Value { get; private set; }

        public void Reset()
        {
            Value = 0;
            Refresh();
        }

        public void OnBoxerTakenHit()
        {
            Value = 0;
            Refresh();
        }

        public void OnBoxerSuccessfulHit()
        {
            Value++;
            Refresh();
        }

        private void Refresh()
        {
            if (!counterText) return;
            counterText.text = Value >= 2 ? $"{Value} HITS" : "";
            counterText.gameObject.SetActive(Value >= 2);
        }
    }
}
