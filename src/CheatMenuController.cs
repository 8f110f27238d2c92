/*
 * Shows or hides this object's UICanvas whenever GameView reports that the cheat menu was switched
 * on or off.
 */
using UnityEngine;

public class CheatMenuController : MonoBehaviour
{
	UICanvas myCanvas;

	void Awake()
	{
		myCanvas = GetComponent<UICanvas>();

		Evdarel.GameView.OnCheatMenuChanged += onCheatMenuChanged;
	}

	void OnDestroy()
	{
		Evdarel.GameView.OnCheatMenuChanged -= onCheatMenuChanged;
	}

	void onCheatMenuChanged(bool cheatMenu)
	{
		if (cheatMenu)
		{
			myCanvas.Show();
		}
		else
		{
			myCanvas.Hide();
		}
	}
}
