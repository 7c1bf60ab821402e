using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// While enabled, keeps the selected item of a scrolling list in view by moving the list's
    /// slider to the selected item's row. MouseWheelDetector turns it off while the wheel or the
    /// pointer drives the list.
    /// </summary>
    public class ScrollToSelected : MonoBehaviour
    {
        [SerializeField] private Transform content;
        [SerializeField] private Slider slider;
        [SerializeField] private int columns = 1;

        private void Update()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (!selected || content.childCount < 2)
                return;

            // The content's child holding the selection gives the row.
            Transform item = selected.transform;
            while (item != null && item.parent != content)
            {
                item = item.parent;
            }
            if (item == null)
                return;

            int rows = (content.childCount + columns - 1) / columns;
            if (rows < 2)
                return;

            float value = (float)(item.GetSiblingIndex() / columns) / (rows - 1);
            if (!Mathf.Approximately(slider.value, value))
            {
                slider.value = value;
            }
        }
    }
}
