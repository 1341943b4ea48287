/*
 * Key/value string pair marked Serializable so Unity can store it.
 */
using UnityEngine;
using System;


[Serializable]
public class JWArgument
{

	public string key,value;
}
