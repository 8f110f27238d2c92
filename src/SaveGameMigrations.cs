using UnityEngine;

/// <summary>
/// Abstract Migration
/// </summary>
public abstract class AbstractMigration : IMigration
{
	/// <summary>
	/// Applies the migration.
	/// </summary>
	/// <returns>The migration.</returns>
	/// <param name="unmigratedSaveFile">Unmigrated save file.</param>
    public abstract PlayerProgressData ApplyMigration(PlayerProgressData unmigratedSaveFile);

}

/// <summary>
/// Init version Migration
/// </summary>
public class Migration1 : AbstractMigration
{
	/// <summary>
	/// Applies the migration.
	/// </summary>
	/// <returns>The migration.</returns>
	/// <param name="saveFile">Update the save to the latest format.</param>
    public override PlayerProgressData ApplyMigration(PlayerProgressData saveFile)
    {
        // Moves a version 1 file to version 2; no data changes.
        saveFile.UpdateSaveFileVersion(2);
        Debug.LogWarning("Applied " + this.ToString());
        return saveFile;
    }
}

/// <summary>
/// Last visited level Migration
/// </summary>
public class Migration2 : AbstractMigration
{
	/// <summary>
	/// Applies the migration.
	/// </summary>
	/// <returns>The migration.</returns>
	/// <param name="saveFile">Update the save to the latest format.</param>
    public override PlayerProgressData ApplyMigration(PlayerProgressData saveFile)
    {
        // Sets the field for files older than version 3, then marks them as version 3.
        saveFile.LastVisitedLevel = 1;
        saveFile.UpdateSaveFileVersion(3);
        Debug.LogWarning("Applied " + this.ToString());
        return saveFile;
    }
}
