/*
 * Marks a point on a path with a width. It gives cached centre, left and right points, and picks
 * which side to pass based on where a viewer stands relative to its forward direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    [Header("Settings")]
    [Range(0f, 5f)] public float width = 1f;
    public List<Transform> useList = new List<Transform>();

    private Vector3 _position;
    private Vector3 _leftPosition;
    private Vector3 _rightPosition;

    public Vector3 position
    {
        get
        {
            // Zero means not cached, so the cache refills on first read after UpdateCache, and a
            // waypoint at the origin recomputes every read; moving the transform needs
            // UpdateCache.
            if (_position != Vector3.zero) return _position;
            return _position = GetPosition();
        }
    }
    public Vector3 leftPosition
    {
        get
        {
            if (_leftPosition != Vector3.zero) return _leftPosition;
            return _leftPosition = GetLeftPosition();
        }
    }
    public Vector3 rightPosition
    {
        get
        {
            if (_rightPosition != Vector3.zero) return _rightPosition;
            return _rightPosition = GetRightPosition();
        }
    }
    public Vector3 GetAvoidancePoint(Vector3 viewPoint)
    {
        // IsBehindMe is true when the viewer lies on the forward side, since position minus viewer
        // then points against forward; that case gets rightPosition and any other gets
        // leftPosition.
        if (IsBehindMe(viewPoint))
            return rightPosition;
        return leftPosition;
    }
    private bool IsBehindMe(Vector3 viewPoint)
    {
        return Vector3.Dot(transform.position - viewPoint, transform.forward) < 0f;
    }
    private Vector3 GetLeftPosition()
    {
        // leftPosition lies half the width along transform.right and rightPosition half the width
        // opposite, so width 2 puts each 1 unit from the centre.
        return transform.position + transform.right * width * 0.5f;
    }
    private Vector3 GetRightPosition()
    {
        return transform.position - transform.right * width * 0.5f;
    }
    private Vector3 GetPosition()
    {
        return transform.position;
    }

    public void UpdateCache()
    {
        _position = _leftPosition = _rightPosition = Vector3.zero;
    }
}
