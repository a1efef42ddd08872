/// <summary>
/// String keys for five kinds of saved data; each value equals its constant's name.
/// </summary>
public struct DataPlayerConstants
{
    public const string PlayerSaveData = "PlayerSaveData";
    public const string ConfigSetting = "ConfigSetting";
    public const string ShopSaveData = "ShopSaveData";
    public const string DailyRewardSaveData = "DailyRewardSaveData";
    public const string BuildingSaveData = "BuildingSaveData";
}
