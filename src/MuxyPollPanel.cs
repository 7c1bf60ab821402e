/*
 * Closes the panel on an Enter or Escape key from the app's InputManager. The handler is
 * subscribed only while the panel is active, and closing it deactivates the GameObject, which runs
 * OnDisable and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class MuxyPollPanel : MonoBehaviour
{
    private void OnEnable()
    {
        // Without an InputManager nothing is subscribed, so the keys cannot close the panel.
        if(jalnenia.App.InputManager == null)
        {
            return;
        }
        jalnenia.App.InputManager.OnInput += InputHandler;
    }

    private void OnDisable()
    {
        if (jalnenia.App.InputManager == null)
        {
            return;
        }
        jalnenia.App.InputManager.OnInput -= InputHandler;
    }

    void InputHandler(Key key)
    {
        switch (key)
        {
            // Enter and Escape both close the panel, and other keys are ignored.
            case Key.Enter:
                EscapeButton();
                break;
            case Key.Escape:
                EscapeButton();
                break;
        }
    }

    void EscapeButton()
    {
        this.gameObject.SetActive(false);
    }



}
