/*
 * Once the game is loaded, copies the wind rotation each frame, then keeps only the local yaw.
 */
using Common;
using UnityEngine;

public class WindRotator : MonoBehaviour
{     
    void Update()
    {
        if (GameManager.instance.isLoaded)
        {
            transform.rotation = WindManager.instance.GetRotation();
            transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);
        }
    }
}
