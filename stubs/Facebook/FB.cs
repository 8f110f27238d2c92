// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): plain, nothing leaves the machine; it logs what it does.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		static HideUnityDelegate s_OnHideUnity;

		/// <summary>Marks the SDK initialized, then calls onInitComplete.</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			s_OnHideUnity = onHideUnity;
			Debug.Log("Facebook: initialized");
			if (onInitComplete != null) onInitComplete();
		}

		/// <summary>Not SDK API: the SDK's own view covers the game (false) or gives it back (true), as the SDK tells onHideUnity.</summary>
		public static void ShowUnity(bool isUnityShown)
		{
			Debug.Log("Facebook: game " + (isUnityShown ? "shown" : "hidden"));
			if (s_OnHideUnity != null) s_OnHideUnity(isUnityShown);
		}

		public static void ActivateApp()
		{
			Debug.Log("Facebook: app activated");
		}
	}
}
