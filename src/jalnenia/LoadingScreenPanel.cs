/*
 * Finds the scene's GameManager on Awake and, on GoToTitleNow, forwards to it and hides this
 * panel.
 */
using UnityEngine;

namespace jalnenia
{
  public class LoadingScreenPanel : MonoBehaviour 
  {
    private GameManager gameManager;

    private void Awake() 
    {
      gameManager = GameObject.FindObjectOfType<GameManager>();
    }

    public void GoToTitleNow()
    {
      gameManager.GoToTitleNow();
      this.gameObject.SetActive(false);
    }
  }
}
