/*
 * Every frame, eases the object's height toward the Crest water height under it, without changing
 * tilt or horizontal position.
 */
using System;
using UnityEngine;
using Crest;

public class MySimpleFloater : MonoBehaviour
{
    [SerializeField, Range(0f, 1f)] private float floatingHeightSensitivity = 0.5f;
    [HeaderAttribute("Settings"), SerializeField] private float heightOffset;

    //caches  
    private Vector3 _tempPos, _position;
    private SampleHeightHelper _SampleCenteral = new SampleHeightHelper();

    private float _floatingHeightVelocity;

    private void LateUpdate()
    {
        _position = _tempPos = transform.position;

        _SampleCenteral.Init(_tempPos);
        // Water height is sea level plus the sample plus heightOffset.
        _tempPos.y = _SampleCenteral.GetSampleHeight() + OceanRenderer.Instance.SeaLevel + heightOffset;

        // SetSensitivity changes this smooth time; the velocity carries over between frames.
        _position.y = Mathf.SmoothDamp(_position.y, _tempPos.y, ref _floatingHeightVelocity, floatingHeightSensitivity);
        transform.position = _position;
    }

    public void SetSensitivity(float newValue)
    {
        floatingHeightSensitivity = newValue;
    }
}
