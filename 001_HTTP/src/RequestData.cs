/*
 * A plain container for a request id, an api name, a Hashtable payload and a string callback.
 */
using System.Collections;
using System;


public class RequestData {
	public String reqID;
	public String api;
	public Hashtable data;
	public Action<string> onComplete;
}
