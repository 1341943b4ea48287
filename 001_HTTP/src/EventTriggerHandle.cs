/*
 * Wraps this object's EventTrigger so callers can attach plain Action callbacks per event type and
 * remove them again. Awake finds or adds the EventTrigger, so AddListner and the remove methods
 * need Awake to have run first; before that evtTrigger is still null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class EventTriggerHandle : MonoBehaviour
{
    private UnityAction<BaseEventData> evtListner;
    private EventTrigger evtTrigger;

	private void Awake()
	{
        evtTrigger = this.transform.gameObject.GetComponent<EventTrigger>();
        if (evtTrigger == null)
            evtTrigger = this.transform.gameObject.AddComponent<EventTrigger>();
	}

	public void AddListner(Action<BaseEventData> newListner,
                           EventTriggerType evtTriggerType)
    {
        EventTrigger.TriggerEvent triggerEvt = new EventTrigger.TriggerEvent();
        // The Action is wrapped because TriggerEvent takes UnityAction listeners; each call makes
        // a new entry, so adding the same Action twice makes it fire twice.
        triggerEvt.AddListener(delegate (BaseEventData evtData) {
            newListner(evtData);
        });

        EventTrigger.Entry evtEntry = new EventTrigger.Entry
        {
            eventID = evtTriggerType,
            callback = triggerEvt
        };
        evtTrigger.triggers.Add(evtEntry);
    }

    public void RemoveListner(EventTriggerType evtTriggerType)
    {
        // Every entry of that event type goes, whoever added it.
        evtTrigger.triggers.RemoveAll(entry => entry.eventID == evtTriggerType);
    }

    public void RemoveAllListner()
    {
        // Clears every entry on the shared EventTrigger, including ones other components such as
        // OnClickPlaySound registered.
        evtTrigger.triggers.Clear();
    }
}
