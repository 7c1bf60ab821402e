/*
 * Forwards scroll events on the button panels to the EndOfRoundUI on the parent object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace jalnenia
{
    public class EndOfRoundButtonPanels : MonoBehaviour, IScrollHandler
    {
        EndOfRoundUI controller;
        public void OnScroll(PointerEventData eventData)
        {
            controller.OnScroll(eventData);
        }

        private void Awake()
        {
            // The parent must carry EndOfRoundUI, or OnScroll has no controller.
            controller = transform.parent.GetComponent<EndOfRoundUI>();
        }
    }
}
