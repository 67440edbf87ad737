/*
 * Drives a vehicle from its child WheelColliders with two input axes. Start gathers the wheels
 * and, when autoPreparation is set, parents a copy of wheelShape under each one. Update steers
 * wheels ahead of their parent's origin, powers those behind it, and moves each wheel's first
 * child to the collider's pose.
 */
using UnityEngine;

public class RearWheelDrive : MonoBehaviour
{
    private WheelCollider[] wheels;
    [SerializeField]
    private float maxAngle = 30f;
    [SerializeField]
    private float maxTorque = 300f;
    [SerializeField]
    private GameObject wheelShape;
    [SerializeField]
    private string InputHorizontal = "Horizontal";
    [SerializeField]
    private string InputVertical = "Vertical";
    [SerializeField]
    private bool autoPreparation;
    public void Start()
    {
        // Wheels are gathered even without autoPreparation, because Update needs them.
        this.wheels = base.GetComponentsInChildren<WheelCollider>();
        if (!this.autoPreparation)
        {
            return;
        }
        for (int i = 0; i < this.wheels.Length; i++)
        {
            WheelCollider wheelCollider = this.wheels[i];
            if (this.wheelShape != null)
            {
                Instantiate<GameObject>(this.wheelShape).transform.parent = wheelCollider.transform;
            }
        }
    }
    public void Update()
    {
        // GetAxis ranges from -1 to 1, so with maxAngle 30 an axis value of 0.5 steers 15 degrees.
        float num = this.maxAngle * Input.GetAxis(this.InputHorizontal);
        float motorTorque = this.maxTorque * Input.GetAxis(this.InputVertical);
        foreach (WheelCollider wheelCollider in this.wheels)
        {
            if (wheelCollider.transform.localPosition.z > 0f)
            {
                wheelCollider.steerAngle = num;
            }
            // A wheel at local z exactly 0 is neither steered nor powered.
            if (wheelCollider.transform.localPosition.z < 0f)
            {
                wheelCollider.motorTorque = motorTorque;
            }
            if (this.wheelShape)
            {
                Quaternion quaternion;
                Vector3 vector;
                wheelCollider.GetWorldPose(out vector, out quaternion);
                // Each wheel needs at least one child when wheelShape is set; the first child is
                // the one moved.
                Transform child = wheelCollider.transform.GetChild(0);
                child.position = vector;
                child.rotation = quaternion;
            }
        }
    }
}
