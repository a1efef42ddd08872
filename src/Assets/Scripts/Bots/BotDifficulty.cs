/// <summary>
/// Three bot difficulty levels, Easy, Medium and Hard, numbered 0 to 2.
/// </summary>
public enum BotDifficulty
{
	Easy,
	Medium,
	Hard
}
