/*
 * Sets this object's local scale and world rotation from given Euler angles.
 */
using UnityEngine;

public class ItemGridController : MonoBehaviour
{
    public string id;

    public void Init(Vector3 scl, Vector3 eulers)
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
    }
}
