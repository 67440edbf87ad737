/*
 * Singleton that turns the hour of day into a wind yaw through a curve, unless manual control is
 * on, and gives the resulting rotation and forward vector to other scripts.
 */
using UnityEngine;
using Common;

[ExecuteAlways]
public class WindManager : MonoBehaviour
{
    public static WindManager instance;

    [Header("Settings")]
    [SerializeField] AnimationCurve rotationCurve;

    [Header("Debug")]
    [SerializeField] bool contolManual;

    [Header("Info")]
    [SerializeField] Quaternion windRotation;
    [SerializeField] Vector3 windForward;
    [SerializeField][Range(0, 180)] float windAngle; 

    float _sailWindGetherPerc;
    float _boatWindGetherPerc;

    private void OnEnable() => instance = this;
    private void Update()
    {
        if (contolManual.Equals(false))
            windAngle = rotationCurve.Evaluate(TimeManager.instance.HourOfDay);

        windRotation = Quaternion.Euler(0, windAngle, 0);
        transform.rotation = windRotation;
        windForward = transform.forward;
    }
    public Quaternion GetRotation() => windRotation;
    public float GetWindForce(Vector3 boatForward, Vector3 sailForward, float minForce = 0.25f)
    {
        // The sail factor is 1 when sail and wind are parallel and 0 when they cross at right
        // angles. The boat factor falls from 1 when facing windForward to 0 when facing opposite.
        // A parallel sail at 90 degrees gives 1*0.5+0.25 = 0.75.
        _sailWindGetherPerc = 1 - Mathf.Abs(Vector3.Cross(sailForward, windForward).y);
        _boatWindGetherPerc = (180 - Vector3.Angle(boatForward, windForward)) / 180;
        return Mathf.Clamp((_sailWindGetherPerc * _boatWindGetherPerc) + minForce, 0, 1);
    }
    public Vector3 GetWindAngle() => windRotation.eulerAngles;
    public Vector3 GetWindDirection() => windForward;
}
