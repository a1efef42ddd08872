/*
 * Holds one room's state: its id, player connections, game controller, scene load data, each
 * player's hole and spawned item objects.
 */
using System.Collections.Generic;
using FishNet.Connection;
using FishNet.Managing.Scened;
using UnityEngine;

public class Room
{
    public string RoomId;
    public List<NetworkConnection> Players = new List<NetworkConnection>();
    public GameControllerOn GameController;
    public SceneLoadData SceneLoadData;
    public Dictionary<NetworkConnection, HoleControllerOn> holeObjects = new Dictionary<NetworkConnection, HoleControllerOn>();
    public List<GameObject> Items = new List<GameObject>();

    /// <summary>
    /// Capacity is two players: with Count 2 or more, IsFull is true.
    /// </summary>
    public bool IsFull => Players.Count >= 2;

    public Room(string id, GameControllerOn ctl =null)
    {
        RoomId = id;
        GameController = ctl;
    }
    public void SetGameController(GameControllerOn ctl)
    {
        GameController = ctl;
    }
}
