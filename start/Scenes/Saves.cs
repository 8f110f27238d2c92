// The save-slot screen (SAVESLOTS: one SaveSlotChecker button per slot, "has save" child 0, "empty" child 1)
// and the new-game confirmation (NEWGAME_CONFIRM), which both New Game and Delete ask through.
using UnityEngine;
using UnityEngine.UI;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	static partial void BuildSaveCanvases()
	{
		Transform slots = Build.Canvas("Canvas_SaveSlots", State.SAVESLOTS).Panel();
		Build.Text(slots, "SaveSlotsTitle", "00_SAVESLOTS", true);
		for (int i = 0; i < 3; i++)
		{
			Button slot = Build.Button(slots, "SaveSlot" + i, null);
			Build.Text(slot.transform, "SaveSlot" + i + "Saved", "00_SLOT_SAVED", true);
			Build.Text(slot.transform, "SaveSlot" + i + "Empty", "00_SLOT_EMPTY", true);
			slot.onClick.AddPersistentListener(slot.gameObject.Add<SaveSlotChecker>(c => c.MySlot = i).OnClickLoad);
		}

		// Starting over: the saved progress goes, then level 1 loads.
		Transform confirm = Build.Canvas("Canvas_NewGameConfirm", State.NEWGAME_CONFIRM).Panel();
		Build.Text(confirm, "NewGameConfirmText", "00_NEWGAME_CONFIRM", true);
		Build.Button(confirm, "NewGameYesButton", UI.ReallyDeleteSaveGame, "00_NEWGAME_YES").onClick.AddPersistentListener(() => UI.ReallyStartNewGame(1));
		Build.Button(confirm, "NewGameNoButton", UI.ReallyGoToMainMenu, "00_NEWGAME_NO");
	}
}
