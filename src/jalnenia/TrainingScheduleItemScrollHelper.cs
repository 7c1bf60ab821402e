/*
 * Passes scroll events that reach this object on to the TrainingScheduleItem of its parent, which
 * is looked up in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace jalnenia
{
	public class TrainingScheduleItemScrollHelper : MonoBehaviour, IScrollHandler, IEventSystemHandler
	{
		private TrainingScheduleItem item;

		public void OnScroll(PointerEventData eventData)
		{
			item.OnScroll(eventData);
		}

		private void Start()
		{
			item = transform.parent.GetComponent<TrainingScheduleItem>();
		}
	}
}
