/*
 * Moves the item in a flat circle of `radius` around the point where it was last enabled, keeping
 * its height and turning it to face its direction of travel.
 */
using UnityEngine;

public class EggController : ItemController
{
    public float radius = 2f; 
    public float speed = 1f;
    private Vector3 centerPosition;
    private float angle;
    private Vector3 lastPosition;

    protected override void OnEnable()
    {
        if (coll != null)
        {
            coll.enabled = true;
        }
        centerPosition = transform.position;
        lastPosition = transform.position;
    }

    public override void UnFreezeRot()
    {

    }

    private void FixedUpdate()
    {
        // `angle` is in radians, so with speed 1 one lap takes about 6.28 seconds; angle 0 puts
        // the item `radius` units along +x from the centre.
        angle += speed * Time.deltaTime;

        float y = centerPosition.y;
        float x = Mathf.Cos(angle) * radius;
        float z = Mathf.Sin(angle) * radius;

        Vector3 newPosition = centerPosition + new Vector3(x, 0, z);
        newPosition.y = y;

        transform.position = newPosition;

        Vector3 direction = (newPosition - lastPosition).normalized;
        // Skipping a zero direction keeps the previous facing, because LookRotation cannot use a
        // zero vector.
        if (direction != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
        lastPosition = newPosition;
    }
}
