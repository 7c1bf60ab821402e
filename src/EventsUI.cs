/*
 * Keeps one persistent event-log panel that others reach through the static instance. New events
 * go at the top of the log, and the latest event's name and SKU are shown in separate fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventsUI : MonoBehaviour
{
    public static EventsUI instance { get; private set; }

    [SerializeField]
    TMP_Text txtEventsLogList;
    [SerializeField]
    TMP_Text txtEventName;
    [SerializeField]
    TMP_Text txtEventMuxySKU;

    
    private void Awake()
    {
        // The first instance is kept across scene loads, and any later copy destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            Debug.Log("Initialized Events UI");
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void UpdateEventsLog(string eventName, string type = "NA")
    {
        if (eventName != "")
        {
            // Inserting at index 0 puts the newest line first; for example, "Jab" with the default
            // type adds "Jab | NA".
            txtEventsLogList.SetText(txtEventsLogList.text.Insert(0, eventName + " | " + type + "\r\n"));
        }
    }

    public void UpdateEventDetails(string eventName, string muxySKU, string type = "NA")
    {
        // An empty event name leaves both fields unchanged.
        if (eventName != "")
        {
            txtEventName.SetText(eventName + " | " + type);
            txtEventMuxySKU.SetText(muxySKU + " | " + type);
        }
    }
}
