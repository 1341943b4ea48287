/*
 * Implements Unity's select and deselect handlers with empty bodies, so both events arrive and do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class _testIHandlers : MonoBehaviour, IEventSystemHandler, ISelectHandler, IDeselectHandler
{
	public _testIHandlers ()
    {
	}

    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }
}
