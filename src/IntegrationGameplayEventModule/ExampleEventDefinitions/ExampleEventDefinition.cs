using IntegrationGameplayEventModule;
using UnityEngine;

namespace IntegrationGameplayEventModule.ExampleEventDefinitions
{
    // This is an example of a Gameplay Event definition. TriggerEvent() is invoked when the
    // corresponding event is triggered.
    public class ExampleEventDefinition : IntegrationEventDefinition
    {
        public bool exampleConfigBool;

        /// <summary>
        /// Only logs the SKU and the configured flag.
        /// </summary>
        public override void TriggerEvent(System.Object customData)
        {
            Debug.Log("Inside triggered event of SKU " + muxySku + " with bool " + exampleConfigBool.ToString());
        }
    }
}
