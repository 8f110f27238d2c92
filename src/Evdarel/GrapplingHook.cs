using UnityEngine;

namespace Evdarel
{
	/// <summary>
	/// The hook the player shoots (Resources "GrapplingHook"). It flies along its forward axis; on
	/// reaching a GrapplingNode (its marker is already hidden by then) it hands over to the owner's PullToHook, which destroys the
	/// hook on landing. With no node within MaxDistance it gives swiping back and destroys itself.
	/// </summary>
	public class GrapplingHook : MonoBehaviour
	{
		public float Speed = 30f;
		public float MaxDistance = 60f;

		private PlayerView owner;
		private Vector3 startPosition;
		private bool hooked;

		public void SetOwner(PlayerView player)
		{
			owner = player;
			startPosition = transform.position;
		}

		void Update()
		{
			if (owner == null || hooked)
			{
				return;
			}

			float step = Speed * Time.deltaTime;
			foreach (RaycastHit hit in Physics.RaycastAll(transform.position, transform.forward, step))
			{
				GrapplingNode node = hit.collider.GetComponent<GrapplingNode>();
				if (node != null)
				{
					hooked = true;
					transform.position = node.MyTransform.position;
					owner.PullToHook(node, this);
					return;
				}
			}

			transform.position += transform.forward * step;
			if (Vector3.Distance(startPosition, transform.position) > MaxDistance)
			{
				owner.SetSwipePause(true);
				Destroy(gameObject);
			}
		}
	}
}
