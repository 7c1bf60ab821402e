using UnityEngine;

// This file holds the template for a Gameplay Event definition.
// The twitchEventName, chatCommand and muxySku variables identify the event.

namespace IntegrationGameplayEventModule
{
    /// <summary>
    /// Base component for an integration event; subclasses override TriggerEvent.
    /// </summary>
    public class IntegrationEventDefinition : MonoBehaviour
    {
        public string muxySku; // The sku registered withMUXY
        public string twitchEventName; // The name of the Twitch event

        public string chatCommand; //Your chatcommand, like "!foo"

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void TriggerEvent(System.Object customData)
        {
            // This function is what gets invoked when the event gets triggered. Use customData to access the event's data.
        }
    }
}
