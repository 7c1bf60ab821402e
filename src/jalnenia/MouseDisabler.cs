/*
 * Hides the mouse while keys are being used and brings it back on mouse activity. Update adds
 * frame time to an idle timer on frames with no mouse movement or clicks. A key from OnInput that
 * arrives after at least timeBufferForMouseDisable idle seconds locks the cursor and saves its
 * position. Any mouse movement or click unlocks the cursor, warps it back to the saved position
 * and resets the timer.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
  public class MouseDisabler : MonoBehaviour
  {
    [SerializeField] private float timeBufferForMouseDisable = 0.5f;
    
    float timeSinceLastMouseUpdate;

    bool _disableMouse = false;

    private bool DisableMouse
    {
      get
      {
        return _disableMouse;
      }
      set
      {
        // Acting only on a real change stops repeated key presses from overwriting the saved
        // position while the cursor is already locked.
        if (_disableMouse != value)
        {
          _disableMouse = value;

          if (!_disableMouse)
          {
            Cursor.lockState = CursorLockMode.None;

            Mouse.current.WarpCursorPosition(prevPosition);
          }
          else
          {
            prevPosition = Mouse.current.position.ReadValue();
            
            Cursor.lockState = CursorLockMode.Locked;
          }
        }
      }
    }

    private void Start()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput += InputHandler;

      // Starts at the screen centre, so an unlock before any lock warps there.
      prevPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    private void OnDestroy()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput -= InputHandler;
    }

    void InputHandler(Key key)
    {
      if (timeSinceLastMouseUpdate < timeBufferForMouseDisable) return;

      DisableMouse = true;
    }

    private void Update()
    {
      Vector2 mouseDelta = Mouse.current.delta.ReadValue();
      float mouseLeftClick = Mouse.current.leftButton.ReadValue();
      float mouseRightClick = Mouse.current.rightButton.ReadValue();

      if (mouseDelta.sqrMagnitude == 0 && mouseLeftClick == 0 && mouseRightClick == 0)
      {
        timeSinceLastMouseUpdate += Time.deltaTime;
      }

      EnableMouse();
    }

    private Vector2 prevPosition;

    private void EnableMouse()
    {
      Vector2 mouseDelta = Mouse.current.delta.ReadValue();
      float mouseLeftClick = Mouse.current.leftButton.ReadValue();
      float mouseRightClick = Mouse.current.rightButton.ReadValue();

      if (mouseDelta.sqrMagnitude != 0 || mouseLeftClick != 0 || mouseRightClick != 0)
      {
        DisableMouse = false;

        timeSinceLastMouseUpdate = 0;
      }
    }
  }
}
