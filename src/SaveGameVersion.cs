/// <summary>
/// The versions of the save file format; each one has a slot in PlayerProgress's migrations.
/// </summary>
public enum SaveGameVersion
{
    InitialVersion = 0,
    Migration1 = 1
}
