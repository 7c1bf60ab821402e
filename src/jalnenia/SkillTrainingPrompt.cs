using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// Asks whether the boxer should train a new skill for the given price. Accepting pays the
    /// price (refused when short of money) and answers true; declining answers false. Enter
    /// accepts and Escape declines while it is open, and scene input is blocked meanwhile.
    /// </summary>
    public class SkillTrainingPrompt : MonoBehaviour
    {
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text costText;
        [SerializeField] private Button acceptButton;

        private int cost;
        private Action<bool> onResult;
        private Action onClose;
        // Set on the frame the prompt opens, so the key that opened it is not also an answer.
        private bool opening;

        public void ShowMessage(Boxer boxer, int cost, Action<bool> onResult, Action onClose)
        {
            this.cost = cost;
            this.onResult = onResult;
            this.onClose = onClose;

            messageText.text = LocalizationManager.RealtimeTextLocalization("Train a new skill for {boxerName}? The training takes the whole week.")
                .Replace("{boxerName}", boxer.GetFullName());
            costText.text = "$" + cost;

            opening = true;
            gameObject.SetActive(true);
            App.GameManager.CurrentSceneController.BlockInput = true;
            App.InputManager.OnInput += InputHandler;
            App.InputManager.StoreSelection(acceptButton.gameObject);
            App.AudioManager.PlaySfx("window pop up", 0.7f);
        }

        private void LateUpdate()
        {
            opening = false;
        }

        private void InputHandler(Key key)
        {
            if (opening || App.AlertManager.IsOpen)
                return;

            switch (key)
            {
                case Key.Enter:
                    Accept();
                    break;
                case Key.Escape:
                    Decline();
                    break;
            }
        }

        public void Accept()
        {
            if (GameData.GetCash() < cost)
            {
                Close();
                App.AlertManager.ShowAlert("No money", "You don't have enough money to train.", "Continue", null, App.InputManager.LastSelection);
                onResult?.Invoke(false);
                return;
            }

            App.GameManager.DebitMoney(cost);
            Close();
            onResult?.Invoke(true);
        }

        public void Decline()
        {
            App.AudioManager.PlaySfx("UI back 2");
            Close();
            App.InputManager.ReselectLastInput();
            onResult?.Invoke(false);
        }

        private void Close()
        {
            App.InputManager.OnInput -= InputHandler;
            gameObject.SetActive(false);

            // Released on a later frame, so the key that answered does not reach the page too.
            SceneController scene = App.GameManager.CurrentSceneController;
            scene.Scheduler(() => scene.BlockInput = false, 0.1f);
            onClose?.Invoke();
        }
    }
}
