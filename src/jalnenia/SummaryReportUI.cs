namespace jalnenia
{
    using System;
    using System.Collections;
    using System.Text;
    using TMPro;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// The report that ends the start of a day: the new date, what each boxer did on the day that
    /// ended (ClockTransition.DayReport) and the cash. Closed by Enter, Escape or its button; the
    /// scene input and the pause stay blocked until OnCloseSummary gives them back.
    /// </summary>
    public class SummaryReportUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text reportText;
        [SerializeField] private Button closeButton;

        public Action OnCloseSummary;

        private bool closing;

        private void OnEnable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput += InputHandler;
        }

        private void OnDisable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput -= InputHandler;
        }

        public void Show()
        {
            closing = false;

            titleText.text = LocalizationManager.RealtimeTextLocalization("Summary Report") + " - " + DateCurrencyUI.FormatDate(GameData.GetCurrentDate());

            StringBuilder report = new StringBuilder();
            foreach (string line in ClockTransition.DayReport)
                report.AppendLine(line);
            report.Append(LocalizationManager.RealtimeTextLocalization("Cash")).Append(": $").Append(DateCurrencyUI.FormatCash(GameData.GetCash()));
            reportText.text = report.ToString();

            if (App.GameManager.CurrentSceneController != null)
                App.GameManager.CurrentSceneController.BlockInput = true;
            PauseGame.BlockPause(true);

            gameObject.SetActive(true);
            App.InputManager.StoreSelection(closeButton.gameObject);
        }

        public void Close()
        {
            if (closing || !gameObject.activeSelf)
                return;

            closing = true;
            StartCoroutine(CloseAtEndOfFrame());
        }

        private IEnumerator CloseAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();

            gameObject.SetActive(false);
            closing = false;
            OnCloseSummary?.Invoke();
        }

        private void InputHandler(Key key)
        {
            // An alert, a tutorial or a story scene on top takes the keys.
            if (App.IsAlertOrTutorialOpen || StoryManager.IsDialoguePlaying())
                return;

            if (key == Key.Enter || key == Key.Escape)
                Close();
        }
    }
}
