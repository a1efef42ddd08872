/*
 * Plain row types that GameData.Awake fills from CSV text assets through
 * CSVSerializer.Deserialize, one object per row.
 */
using UnityEngine;
public class CSVSkinHole
{
    public string ID;
    public string Name;
    public int Price;
    public string URL_Prefab;
    public string URL_SpritePreview;
}

public class CSVThemeData
{
    public string ID;
    public string Name;
    public string URLPreview;
}

public class CSVHoleData
{
    public int ExpToUpSize;
    public float Scale;
    public float Speed;
}

public class CSVLevelData
{
    public int Level;
    public string Theme;
    public int Difficulty;
    public int Coin;
    public string URLMap;
    public string URLLevel;
}

public class CSVBoosterData
{
}

/// <summary>
/// GameData keeps quest variety by comparing NameTypeQuest strings, and always uses rows 0 and 1
/// for two fixed quest slots.
/// </summary>
public class CSVQuestData
{
    public string NameTypeQuest;
    public string TextQuest;
    public int Amount;
}

/// <summary>
/// Serves both the avatar and the frame tables; GameData grants every player each entry whose PRICE
/// is zero or less.
/// </summary>
public class CSVAvatarData
{
    public string ID;
    public int PRICE;
    public string IMG_URL;
}

public class CSVItemGarden
{
    public string ID;
    public int PRICE;
    public int LEVEL_UNLOCK;
    public string NAME_ITEM;
    public string IMG_URL;
    public int COIN_BONUS;
}

public class CSVGift
{
    public int LevelChest;
    public int StarChest;
}

public class CSVProgress
{
    public int Level;
    public int Amount;
}
