using UnityEngine;

namespace jalnenia
{
  public class GameDataDebugger : MonoBehaviour
  {
    [SerializeField] private GameObject[] activateObjects;
    
    /// <summary>
    /// Falls back to a new career save when loading throws, so that GameData.Current is set for the
    /// objects enabled in Start.
    /// </summary>
    private async void Awake()
    {
      try
      {
        await DataManager.LoadAllAsync(GameMode.CareerMode);
      }
      catch(System.Exception)
      {
        DataManager.NewGame(GameMode.CareerMode);
      }
      
      if(GameData.Current != null) 
        Debug.Log("Initialization of data is complete.");
    }

    private void Start()
    {
      foreach (var o in activateObjects)
      {
        o.SetActive(true);
      }
    }
  }
}
