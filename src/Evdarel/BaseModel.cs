using UnityEngine;

namespace Evdarel
{
	[System.Serializable]
	public class BaseModel : ScriptableObject
	{
		/// <summary>
		/// A public constructor allows new M() in generic views, even though ScriptableObjects are
		/// normally made with CreateInstance.
		/// </summary>
		public BaseModel()
		{
			//just need this
		}
	}
}
