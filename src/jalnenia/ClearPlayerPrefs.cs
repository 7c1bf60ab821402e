/*
 * An empty component with no fields or methods.
 */
using UnityEngine;

namespace jalnenia
{
    public class ClearPlayerPrefs : MonoBehaviour
    {
    }
}
