/*
 * Networked grid item whose observers RPC sets scale and rotation on clients, but unlike
 * ItemControllerOn.Init it does not run on the caller.
 */
using FishNet.Object;
using FishNet.Object.Delegating;
using FishNet.Serializing;
using FishNet.Transporting;
using UnityEngine;

public class ItemGridControllerOn : NetworkBehaviour
{
    public string id;

    [ObserversRpc]
    public void Init(Vector3 scl, Vector3 eulers)
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
    }
}
