/*
 * An asset for one secret text, holding its title, body, the words it splits into and a display
 * offset. TextPieces counts those words and gives 0 when the array is null.
 */
namespace Evdarel
{
	using UnityEngine;

	/// <summary>
	/// Secret text model.
	/// </summary>
	[System.Serializable]
	[CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Info/Secret Text", order = 1)]
	public class SecretTextModel : BaseModel
	{
		public string SecretTitle;
		[Multiline] public string SecretText;
		public string[] SecretWords;
		public Vector2 DisplayCorrectionOffset;
		public int TextPieces
		{
			get
			{
				if (this.SecretWords != null)
					return this.SecretWords.Length;
				else
					return 0;

			}
		}
	}
}
