/*
 * While shown, this panel blocks the current scene's input and listens for Escape. It preselects
 * the disconnect button when both Muxy and Twitch report authentication, and the pin button
 * otherwise. EscapeButton hides the panel and clears the OptionsController and MuxyManager flags
 * that block options controls and mark the instructions panel active.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

namespace jalnenia
{
  public class MuxyApiPanel : MonoBehaviour
  {
    [SerializeField] private GameObject pinButton;
    [SerializeField] private GameObject disconnectButton;

    private void OnEnable()
    {
      // Without an input manager, nothing is subscribed and scene input stays unblocked.
      if(App.InputManager == null)
        return;
      App.InputManager.OnInput += InputHandler;
      App.InputManager.ClearSelection();

      if(App.GameManager.CurrentSceneController != null)
        App.GameManager.CurrentSceneController.BlockInput = true;
      MuxyManager muxyManager = FindObjectOfType<MuxyManager>();

      if (muxyManager.IsMuxyAuthenticated && TwitchApiAuth.Instance.IsAuthenticated)
        App.InputManager.StoreSelection(disconnectButton);
      else
        App.InputManager.StoreSelection(pinButton);

      App.InputManager.StoreCurrentSelection();
    }

    /// <summary>
    /// Only the handler is removed here; scene input blocking is not undone on disable.
    /// </summary>
    private void OnDisable()
    {
      if(App.InputManager == null)
        return;
      App.InputManager.OnInput -= InputHandler;
    }

    private void InputHandler(Key key)
    {
      if (key == Key.Escape)
        EscapeButton();
    }
    
    public void EscapeButton()
    {
      this.gameObject.SetActive(false);
      FindObjectOfType<OptionsController>().blockOptionControls = false;
      FindObjectOfType<MuxyManager>().instructionsPanelActive = false;
    }
  }
}
