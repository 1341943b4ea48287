using System;

/// <summary>
/// One entry of the event box (UIReciveBox.eventData): a notice with an optional picture and
/// link.
/// </summary>
[Serializable]
public class CLEventData
{
	public string title;
	public string desc;
	public string imageURL;
	public string linkURL;
	public DateTime date;
}
