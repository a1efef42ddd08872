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
