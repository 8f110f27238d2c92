/// <summary>
/// Takes one unmigrated PlayerProgressData save and returns the migrated PlayerProgressData.
/// </summary>
public interface IMigration
{
    PlayerProgressData ApplyMigration(PlayerProgressData unmigratedSaveFile);
}
