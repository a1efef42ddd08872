/// <summary>
/// Three scenes named in order and numbered LOADING 0, HOME 1, GAMEPLAY 2.
/// </summary>
public enum SceneIndexes
{
    LOADING,
    HOME,
    GAMEPLAY
}
