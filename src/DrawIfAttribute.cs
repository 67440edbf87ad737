/*
 * Attribute that records, for a field or property, the name of another property, a value to
 * compare it with, how to compare them, and how to treat the field when the check fails.
 * AllowMultiple lets several conditions sit on one field.
 */
using Common;
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class DrawIfAttribute : PropertyAttribute
{
    public string comparedPropertyName { get; private set; }
    public object comparedValue { get; private set; }
    public ComparisonType comparisonType { get; private set; }
    public DisablingType disablingType { get; private set; }

    /// <summary>
    /// Without the optional arguments, the comparison is Equals and a field that fails the check is
    /// not drawn.
    /// </summary>
    public DrawIfAttribute(string comparedPropertyName, object comparedValue, ComparisonType comparisonType = ComparisonType.Equals, DisablingType disablingType = DisablingType.DontDraw)
    {
        this.comparedPropertyName = comparedPropertyName;
        this.comparedValue = comparedValue;
        this.comparisonType = comparisonType;
        this.disablingType = disablingType;
    }
}
