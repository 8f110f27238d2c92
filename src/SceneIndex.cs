/// <summary>
/// Build indices of the scenes. ScrapLegAndSS is the last level, so its index is also the number
/// of levels (LevelInfo holds one entry per level, at build index - 1).
/// </summary>
public enum SceneIndex
{
    ScrapLegAndSS = 6
}
