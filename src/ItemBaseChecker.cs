/*
 * Each frame, once the linked ItemBase is destroyed or unset while this object is active, destroys
 * this object if deleteGameObject is set and otherwise deactivates it.
 */
using UnityEngine;

public class ItemBaseChecker : MonoBehaviour
{
    public bool deleteGameObject;
    public ItemBase itemBase;

    private void Update()
    {
        if (transform.gameObject.activeSelf && itemBase == null)
        {
            if(deleteGameObject)
            {
                Destroy(transform.gameObject);
                return;
            }

            transform.gameObject.SetActive(false);
        }
    }
}
