// Stand-in for the Joystick Pack: the host holds the stick at a direction (Direction, at most length 1),
// as the on-screen stick gives it.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    Vector2 input;
    public Vector2 Direction
    {
        get => input;
        set => input = value.magnitude > 1f ? value.normalized : value;
    }
}

public class FloatingJoystick : Joystick { }
