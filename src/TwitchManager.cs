using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class TwitchManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
