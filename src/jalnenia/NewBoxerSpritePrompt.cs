namespace jalnenia
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The new boxer's portrait in the welcome prompt: the male or female portrait, captioned with
    /// the boxer's name.
    /// </summary>
    public class NewBoxerSpritePrompt : MonoBehaviour
    {
        [SerializeField] private Image portrait;
        [SerializeField] private Sprite malePortrait;
        [SerializeField] private Sprite femalePortrait;
        [SerializeField] private TMP_Text caption;

        public void Show(Boxer boxer)
        {
            portrait.sprite = boxer.GetIsFemale() ? femalePortrait : malePortrait;
            caption.text = boxer.GetFullName();
            gameObject.SetActive(true);
        }
    }
}
