/*
 * Empty MonoBehaviour whose Start and Update do nothing, so attaching it changes nothing.
 */
using UnityEngine; 

public class ControllersManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
