// Stand-in for the Joystick Pack: the host holds the stick at a direction (Direction, at most length 1);
// Horizontal and Vertical read from it, as the on-screen stick gives them.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    Vector2 input;
    public Vector2 Direction
    {
        get => input;
        set => input = value.magnitude > 1f ? value.normalized : value;
    }
    public float Horizontal => input.x;
    public float Vertical => input.y;
}

public class FloatingJoystick : Joystick { }
