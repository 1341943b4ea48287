/*
 * Plays the sound named by ClickAudID whenever this object is clicked, by finding or adding an
 * EventTriggerHandle in Awake and registering a PointerClick listener on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickPlaySound : MonoBehaviour
{
    public string ClickAudID;

	private void Awake()
	{
        EventTriggerHandle evtTriggerHandle = this.transform.gameObject.GetComponent<EventTriggerHandle>();
        if (evtTriggerHandle == null)
            evtTriggerHandle = this.transform.gameObject.AddComponent<EventTriggerHandle>();
        evtTriggerHandle.AddListner(delegate (BaseEventData evtData) {
            // ClickAudID is read at click time, so later changes to it take effect.
            SoundManager.Instance.PlaySFX(ClickAudID);
        }, EventTriggerType.PointerClick);
    }
}
