// Stand-in for Cartoon FX's CFX_Demo_Translate: moves its transform along its local axis at a speed each frame,
// until disabled.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
    public float speed = 30f;
    public Vector3 axis = Vector3.forward;

    void Update()
    {
        transform.position += transform.rotation * axis * (speed * Time.deltaTime);
    }
}
