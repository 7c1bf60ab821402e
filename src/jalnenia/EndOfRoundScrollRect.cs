/*
 * Passes scroll events to an EndOfRoundUI that is assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace jalnenia
{
    public class EndOfRoundScrollRect : MonoBehaviour, IScrollHandler
    {
        [SerializeField] EndOfRoundUI controller;
        public void OnScroll(PointerEventData eventData)
        {
            controller.OnScroll(eventData);
        }
    }
}
