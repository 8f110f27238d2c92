/*
 * Keeps the player's Sneaking animator flag on while any non-door collider on layer 10, the layer
 * sentinels put themselves on, is inside this trigger.
 */
using Evdarel;
using UnityEngine;

public class SneakTrigger : MonoBehaviour
{
	private Animator PlayerAnimator;
	int enemies = 0;



	private void Start()
	{
		// The parent object must carry a PlayerView.
		PlayerAnimator = transform.parent.GetComponent<PlayerView>().MyAnimator;
	}

	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 10 && col.gameObject.GetComponent<DoorView>() == null)
		{
			enemies++;

			if (PlayerAnimator.ContainsParam("Sneaking"))
			{
				PlayerAnimator.SetBool("Sneaking", true);
			}
			
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 10 && col.gameObject.GetComponent<DoorView>() == null)
		{
			enemies--;
			// Clamped at zero, so extra exits cannot leave the count negative and block the flag
			// later.
			if (enemies < 0)
			{
				enemies = 0;
			}

			if (PlayerAnimator.ContainsParam("Sneaking") && enemies <= 0)
			{
				PlayerAnimator.SetBool("Sneaking", false);
			}
		}
	}
}
