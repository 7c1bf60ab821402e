/*
 * Shows modal alerts on a single panel, one at a time. Show either displays an alert or queues it
 * when one is already open. Close hides the panel, restores the input selection, runs the right
 * callback, then shows the next queued alert. ShowAlert, ShowPayment and ShowPrompt differ only in
 * how they fill the private Alert record. While an alert is open, InputHandler is subscribed to
 * the input manager's OnInput.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// The alert panel: a title, a message and one or two buttons. Enter or the confirm button
    /// answers yes, Escape or the decline button answers no (a plain alert closes either way). The
    /// panel closes before the callback runs, so a callback may open the next alert; alerts asked
    /// for while one is open wait their turn. Texts are localized here.
    /// </summary>
    public class AlertManager : MonoBehaviour
    {
        /// <summary>
        /// costText, confirmText and declineText may be left unset, since Show checks them for
        /// null. The panel, both texts and both buttons are used without checks.
        /// </summary>
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text costText;
        [SerializeField] private Button confirmButton;
        [SerializeField] private TMP_Text confirmText;
        [SerializeField] private Button declineButton;
        [SerializeField] private TMP_Text declineText;

        private class Alert
        {
            public string title;
            public string message;
            public string confirmText;
            public string declineText;
            /// <summary>
            /// A cost of -1 means no cost line. A cost of 0 or more is shown as "$" plus the
            /// number.
            /// </summary>
            public int cost = -1;
            public bool hasDecline;
            public bool hideButton;
            public bool silent;
            public Action onConfirm;
            public Action onDecline;
            public GameObject reselect;
        }

        private readonly Queue<Alert> pending = new Queue<Alert>();
        private Alert current;
        /// <summary>
        /// Captured when an alert opens and restored when it closes, unless the alert names its own
        /// reselect object.
        /// </summary>
        private GameObject selectionBefore;

        public bool IsOpen => current != null;

        public void ShowAlert(string title, string message, string buttonText = "Continue", Action onClose = null, GameObject reselect = null, bool hideButton = false, bool silent = false)
        {
            // hasDecline stays false and both callbacks are onClose, so Enter, Escape and the
            // button all end in onClose.
            Show(new Alert
            {
                title = title,
                message = message,
                confirmText = buttonText,
                onConfirm = onClose,
                onDecline = onClose,
                reselect = reselect,
                hideButton = hideButton,
                silent = silent
            });
        }

        /// <summary>
        /// Confirming pays the cost and answers onResult(true), or onResult(false) when the cash is
        /// short; declining calls onDecline.
        /// </summary>
        public void ShowPayment(string title, string message, int cost, string confirmText, string declineText, Action<bool> onResult, Action onDecline)
        {
            Show(new Alert
            {
                title = title,
                message = message,
                cost = cost,
                confirmText = confirmText,
                declineText = declineText,
                hasDecline = true,
                onConfirm = () =>
                {
                    // Cash is checked when confirm is pressed, not when the alert opened. With
                    // cost 100 and cash 80, nothing is debited and onResult(false) runs; with cash
                    // of exactly 100, the debit happens and onResult(true) runs.
                    bool paid = GameData.GetCash() >= cost;
                    if (paid)
                        App.GameManager.DebitMoney(cost);
                    onResult?.Invoke(paid);
                },
                onDecline = onDecline
            });
        }

        public void ShowPrompt(string title, string message, string confirmText, string declineText, Action onConfirm, Action onDecline)
        {
            Show(new Alert
            {
                title = title,
                message = message,
                confirmText = confirmText,
                declineText = declineText,
                hasDecline = true,
                onConfirm = onConfirm,
                onDecline = onDecline
            });
        }

        /// <summary>The confirm button's handler.</summary>
        public void Confirm()
        {
            Close(true);
        }

        /// <summary>The decline button's handler.</summary>
        public void Decline()
        {
            Close(false);
        }

        private void Show(Alert alert)
        {
            if (IsOpen)
            {
                pending.Enqueue(alert);
                return;
            }

            current = alert;
            // Read before the alert takes focus, so this is the scene's own selection.
            selectionBefore = App.InputManager != null ? App.InputManager.GetCurrentSelection() : null;

            titleText.text = Localize(alert.title);
            messageText.text = Localize(alert.message);
            if (costText != null)
            {
                costText.gameObject.SetActive(alert.cost >= 0);
                costText.text = alert.cost >= 0 ? "$" + alert.cost : "";
            }

            confirmButton.gameObject.SetActive(!alert.hideButton);
            if (confirmText != null)
                confirmText.text = Localize(string.IsNullOrEmpty(alert.confirmText) ? "Continue" : alert.confirmText);
            declineButton.gameObject.SetActive(alert.hasDecline);
            if (declineText != null)
                declineText.text = Localize(alert.declineText ?? "");

            panel.SetActive(true);
            if (!alert.silent && App.AudioManager != null)
                App.AudioManager.PlaySfx("window pop up", 0.7f);

            if (App.InputManager != null)
            {
                // Subscribed last, so the handlers of the scene see the alert open and leave the key alone.
                App.InputManager.OnInput -= InputHandler;
                // Removing the handler first keeps it subscribed only once, even if it was still
                // attached.
                App.InputManager.OnInput += InputHandler;
                // Focus goes to the confirm button, or to nothing when that button is hidden. Such
                // an alert still closes with Enter or Escape.
                App.InputManager.StoreSelection(alert.hideButton ? null : confirmButton.gameObject);
            }
        }

        private void Close(bool confirmed)
        {
            Alert alert = current;
            // If nothing is open, for example when a key and a click close the same alert, the
            // second call does nothing.
            if (alert == null)
                return;

            // current is cleared before the callbacks run, so an alert shown from a callback opens
            // at once, ahead of anything already queued.
            current = null;
            panel.SetActive(false);
            if (App.InputManager != null)
            {
                App.InputManager.OnInput -= InputHandler;
                // The alert's own reselect object takes precedence over the selection saved when
                // it opened.
                GameObject reselect = alert.reselect != null ? alert.reselect : selectionBefore;
                App.InputManager.StoreSelection(reselect);
            }

            // Without a decline option, both answers run onConfirm, so Escape on a ShowAlert still
            // calls onClose. With hasDecline, Escape and the decline button call onDecline.
            if (confirmed || !alert.hasDecline)
                alert.onConfirm?.Invoke();
            else
                alert.onDecline?.Invoke();

            // Checked again because a callback may have opened an alert itself; in that case the
            // queue waits until that alert closes.
            if (!IsOpen && pending.Count > 0)
                Show(pending.Dequeue());
        }

        private void InputHandler(Key key)
        {
            // Any other key is ignored while the alert is open.
            if (key == Key.Enter)
                Close(true);
            else if (key == Key.Escape)
                Close(false);
        }

        private static string Localize(string text)
        {
            // Null becomes "" and empty stays empty without calling the localizer.
            return string.IsNullOrEmpty(text) ? text ?? "" : LocalizationManager.RealtimeTextLocalization(text);
        }
    }
}
