/*
 * Serializable float range whose bounds show in the inspector. It can draw a random value between
 * the bounds and clamp a value to them.
 */
using UnityEngine;

[System.Serializable]
public struct MinMax
{
    [SerializeField]
    private float min;

    public float Min
    {
        get { return min; }
        set { min = value; }
    }

    [SerializeField]
    private float max;

    public float Max
    {
        get { return max; }
        set { max = value; }
    }

    public float RandomValue
    {
        // Random.Range with floats can return either bound.
        get { return Random.Range(min, max); }
    }

    public MinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }
}
