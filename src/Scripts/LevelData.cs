using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelData
{
    public string levelName; // Tên level
    /// <summary>
    /// Target ids are stored separately from placements.
    /// </summary>
    public List<string> listIdObjectTarget = new List<string>();
    public List<ObjectData> objects = new List<ObjectData>(); // Dữ liệu objects
}

[System.Serializable]
public class ObjectData
{
    public string name; // Tên object
    public List<PostionObject> posObject = new List<PostionObject>();

}

[System.Serializable]
public class PostionObject
{
    public Vector3 position; // Vị trí của object
    public Vector3 scale;
    public Vector3 rotation;
    /// <summary>
    /// Stays 0 for entries serialized without this field.
    /// </summary>
    public int exp = 0;

}

[System.Serializable]
public class MapData
{
    public string nameMap; // Tên map
    public List<TileData> tiles = new List<TileData>(); // Dữ liệu tiles
}

[System.Serializable]
public class TileData
{
    public string name; // Tên object
    public List<PostionTile> posObject = new List<PostionTile>();

}

/// <summary>
/// Same layout as PostionObject but with no experience value.
/// </summary>
[System.Serializable]
public class PostionTile
{
    public Vector3 position; // Vị trí của object
    public Vector3 scale;
    public Vector3 rotation;
}
