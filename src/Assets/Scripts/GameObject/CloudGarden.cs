/*
 * Holds an inspector-filled list of transforms and has no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudGarden : MonoBehaviour
{
    public List<Transform> tf_CloudGarden;
}
