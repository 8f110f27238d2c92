namespace Evdarel
{
	//simply game settings.
	public static class GameSettings
	{
		/// <summary>
		/// A version number for save files.
		/// </summary>
		public const int SAVE_FILE_VERSION = 3;
	}
}
