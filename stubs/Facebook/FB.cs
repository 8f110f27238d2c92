// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): plain, nothing leaves the machine; it logs what it does.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>Marks the SDK initialized, then calls onInitComplete.</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Debug.Log("Facebook: initialized");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("Facebook: app activated");
		}
	}
}
