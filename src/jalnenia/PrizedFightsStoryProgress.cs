namespace jalnenia
{
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The story's prize-fight quest notice in the office: how many of the five prize fights
    /// have been won. It stays up once the quest has been announced.
    /// </summary>
    public class PrizedFightsStoryProgress : MonoBehaviour
    {
        private const int PrizeFightsToWin = 5;

        [SerializeField] private GameObject questPanel;
        [SerializeField] private TMP_Text questText;

        private void Start()
        {
            bool announced = GameData.GetGameMode() == GameMode.StoryMode && GameData.GetScenarioData("PrizedFightNotificationShow") != 0;
            questPanel.SetActive(announced);

            if (announced)
                UpdateText();
        }

        public void SetColor(Color color)
        {
            questText.color = color;
        }

        public void ShowQuest()
        {
            UpdateText();
            questPanel.SetActive(true);
        }

        private void UpdateText()
        {
            int won = Mathf.Clamp(GameData.GetScenarioData("PrizedFightQuestStart"), 0, PrizeFightsToWin);
            questText.text = LocalizationManager.RealtimeTextLocalization("Prize Fights won") + $": {won}/{PrizeFightsToWin}";
        }
    }
}
