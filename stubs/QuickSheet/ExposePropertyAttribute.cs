// Stand-in for QuickSheet's ExposePropertyAttribute: marks a table property for the editor; no behaviour.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute { }
