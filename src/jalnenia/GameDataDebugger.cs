using System.Collections;
using UnityEngine;

namespace jalnenia
{
  public class GameDataDebugger : MonoBehaviour
  {
    [SerializeField] private GameObject[] activateObjects;
    private bool loaded;
    
    /// <summary>
    /// Falls back to a new career save when loading throws, so that GameData.Current is set for the
    /// objects enabled in Start, which waits for the load.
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
      loaded = true;
      
      if(GameData.Current != null) 
        Debug.Log("Initialization of data is complete.");
    }

    private IEnumerator Start()
    {
      yield return new WaitUntil(() => loaded);
      foreach (var o in activateObjects)
      {
        o.SetActive(true);
      }
    }
  }
}
