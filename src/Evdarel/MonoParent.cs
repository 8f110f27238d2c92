/*
 * Relays Unity's per-frame callbacks to static events, so code without its own MonoBehaviour can
 * subscribe. OnSuperLateUpdate fires inside LateUpdate right after OnLateUpdate, which gives a
 * later hook within the same frame.
 */
using UnityEngine;

namespace Evdarel
{
	public class MonoParent : MonoBehaviour
	{
		public MonoParent Instance { get; private set; }

		public static event System.Action OnUpdate;
		public static event System.Action OnFixedUpdate;
		public static event System.Action OnLateUpdate;
		public static event System.Action OnSuperLateUpdate;

		public MonoParent()
		{
			if (Instance != null)
			{
				Debug.LogError("Trying to assign Instance of View, but there already is one!");
				return;
			}

			Instance = this;
		}

		public void Awake()
		{
			//empty
		}

		public void Update()
		{
			if (OnUpdate != null)
			{
				OnUpdate();
			}
		}

		public void FixedUpdate()
		{
			if (OnFixedUpdate != null)
			{
				OnFixedUpdate();
			}
		}

		public void LateUpdate()
		{
			if (OnLateUpdate != null)
			{
				OnLateUpdate();

			}

			if (OnSuperLateUpdate != null)
			{
				OnSuperLateUpdate();
			}
		}
	}
}
