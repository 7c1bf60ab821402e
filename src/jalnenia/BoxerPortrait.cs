using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A boxer's portrait on a panel (one for male, one for female boxers), drawn from the
    /// boxer's customization.
    /// </summary>
    public class BoxerPortrait : MonoBehaviour
    {
        [SerializeField] private TMP_Text nameText;

        public Boxer Boxer { get; private set; }
        public BoxerCustomization Customization { get; private set; }

        public void Setup(Boxer boxer)
        {
            Boxer = boxer;
            Customization = boxer.GetBoxerCustomization();
            if (nameText) nameText.text = boxer.GetFullName();
        }
    }
}
