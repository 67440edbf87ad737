/*
 * Field attribute that records the lower and upper limits for a min-max slider; the parameterless
 * form uses 0 to 1.
 */
using Common;
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class MinMaxSliderAttribute : PropertyAttribute
{
    public readonly float Min;
    public readonly float Max;

    public MinMaxSliderAttribute() : this(0f, 1f)
    {
    }

    public MinMaxSliderAttribute(float min, float max)
    {
        this.Min = min;
        this.Max = max;
    }
}
