/*
 * Moves a transform back and forth between two anchor transforms while spinning it about its local
 * X axis every frame. Update eases toward the current target with SmoothDamp, capped at moveSpeed,
 * and switches to the other anchor once within positionThreshold. Start must run first so that a
 * target exists.
 */
using UnityEngine;

public class DungeonTrap01 : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Transform movingObject;
    [SerializeField] private Transform startPosition, endPosition;
    [Header("Settings")]
    [SerializeField] private float moveSpeed;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float smoothTime = 0.3f;  // Hareket yumuþatma zamaný
    [SerializeField] private float positionThreshold = 0.05f; // Konum eþik deðeri
    private Transform currentTarget;
    private Vector3 currentVelocity = Vector3.zero;  // SmoothDamp'de kullanýlacak vektör

    private void Start()
    {
        // The first leg heads to the end anchor.
        currentTarget = endPosition;
    }

    private void Update()
    {
        // Smooth geçiþle hareket et
        movingObject.position = Vector3.SmoothDamp(movingObject.position, currentTarget.position, ref currentVelocity, smoothTime, moveSpeed);

        // Mesafeyi kontrol et ve hedefi deðiþtir
        if (Vector3.Distance(movingObject.position, currentTarget.position) < positionThreshold)
        {
            // currentVelocity is kept across the swap, so the next leg starts from the leftover
            // velocity rather than from rest.
            currentTarget = (currentTarget == startPosition) ? endPosition : startPosition;
        }

        // Rotation is separate from the movement and runs at rotationSpeed degrees per second, so
        // 180 gives half a turn each second.
        movingObject.localRotation *= Quaternion.Euler(rotationSpeed * Time.deltaTime, 0, 0);
    }
}
