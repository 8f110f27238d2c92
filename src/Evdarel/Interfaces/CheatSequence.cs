/*
 * Recognises cheat codes entered as a series of touches on a 3 by 3 grid of screen sectors. Each
 * new touch-down is mapped to a sector number, and the candidate cheats are narrowed on every
 * touch. The first touch must match a cheat's EnterAction, and later touches must match the
 * element of ActionSequence at currentSequenceIndex. A cheat whose last element is reached is
 * activated and the state resets, and a touch that matches no candidate resets it too.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Interfaces
{
	[System.Serializable]
	public class ScreenRange
	{
		public Vector2 From;
		public Vector2 To;
		/// <summary>
		/// Sector number, cast to SequenceCheat.ControllerActions by getAction.
		/// </summary>
		public int EnumInt;

		public ScreenRange(Vector2 from, Vector2 to, int enumInt)
		{
			From = from;
			To = to;
			EnumInt = enumInt;
		}
	}

	public class CheatSequence : MonoBehaviour
	{
		public List<SequenceCheat> Cheats;
		private List<SequenceCheat> possibleSequences;
		private List<SequenceCheat.ControllerActions> expectedInputs;
		private int currentSequenceIndex = 0;

		public List<ScreenRange> Sectors; 

		private bool touched;

		private int HorizontalSlices = 3;
		private int VerticalSlices = 3;

		private void Awake()
		{
			//initialize sectors
			Sectors = new List<ScreenRange>();
			var scrW = Screen.width;
			var scrH = Screen.height;

			Vector2 from;
			Vector2 to;
			int enumInt = 0;
			// Sector numbers run down each column first, so index = xslice * 3 + yslice: on a 1920
			// by 1080 screen, a touch at (1000, 100) falls in column 1, row 0, which is sector 3.
			// Sizes are taken from the screen only once, here.
			for (int xslice = 0; xslice < HorizontalSlices; xslice++)
			for (int yslice = 0; yslice < HorizontalSlices; yslice++) {
	                from = new Vector2 (xslice * scrW / HorizontalSlices, yslice * scrH / VerticalSlices);
	                to = new Vector2 ((xslice + 1) * scrW / HorizontalSlices, (yslice+1)*scrH/VerticalSlices);
	                Sectors.Add (new ScreenRange (from, to, enumInt));
					enumInt++;
	            }
		}

		public void OnEnable()
		{
		}

		public void OnDisable()
		{
		}

		private void updateInput(Vector2 mouse)
		{
			if (touched)
				return;

			touched = true;

			var action = getAction(mouse);
			Debug.Log(action.ToString());

			possibleSequences = getSequenceFromEnterAction(action);

			if (possibleSequences.Count > 0)
			{
				var seqArr = possibleSequences.ToArray();
				expectedInputs = getExpectedInput(seqArr, action);

				if (expectedInputs.Count > 0)
				{
					currentSequenceIndex++;
				}
				else
				{
					ClearCheatSequence();
				}
			}
			else
			{
				ClearCheatSequence();
			}
		}

		private void Update()
		{
			// Only one input is taken per touch-down; touched is cleared only once every finger is
			// lifted.
			if (Input.touchCount >= 1 && !touched)
			{
				updateInput(Input.GetTouch(0).position);
			}
			else if (Input.touchCount < 1)
			{
				touched = false;
			}
		}

		private SequenceCheat.ControllerActions getAction(Vector2 pos)
		{
			// Neighbouring sectors share their edges, so a point on an edge goes to the first
			// matching sector in list order.
			ScreenRange sr = Sectors.Find(s => s.From.x <= pos.x && s.From.y <= pos.y && s.To.x >= pos.x && s.To.y >= pos.y);
			return (SequenceCheat.ControllerActions)sr.EnumInt;
		}

		private List<SequenceCheat.ControllerActions> getExpectedInput(SequenceCheat[] possibleSC, SequenceCheat.ControllerActions ca)
		{
			List<SequenceCheat.ControllerActions> expectedInput = new List<SequenceCheat.ControllerActions>();
			if (possibleSC.Length > 0)
			{
				// For a three-element sequence, touch one matches EnterAction with index 0 and
				// moves it to 1. Touch two matches element 1 and moves it to 2, and touch three
				// matches element 2 and, since 2 is not below 2, activates the cheat.
				foreach (var cheatItem in possibleSC)
				{
					// A sequence completes when the index reaches its last element; that sequence
					// is then activated and the entry starts over.
					if (currentSequenceIndex < cheatItem.ActionSequence.Count - 1)
					{
						expectedInput.Add(cheatItem.ActionSequence[currentSequenceIndex]);
					}
					else
					{
						Debug.Log("Activate!!!");
						cheatItem.ActivateCheat();
						if (DebugManager.Instance.CheatVisualController != null)
						{
							DebugManager.Instance.CheatVisualController.Blink(cheatItem);
						}
						ClearCheatSequence();
						return new List<SequenceCheat.ControllerActions>();
					}
				}
			}
			return expectedInput;
		}

		private void ClearCheatSequence()
		{
			currentSequenceIndex = 0;
			possibleSequences.Clear();

			if (this.possibleSequences != null)
			{
				this.possibleSequences.Clear();
			}

			if (this.expectedInputs != null)
			{
				this.expectedInputs.Clear();
			}
		}

		private List<SequenceCheat> getSequenceFromEnterAction(SequenceCheat.ControllerActions ca)
		{
			var tmpList = new List<SequenceCheat>();
			if (this.possibleSequences == null ||  this.possibleSequences.Count <= 0)
			{
				// An empty candidate list means a new entry, so all cheats are filtered by
				// EnterAction.
				tmpList = Cheats.Where(c => c.EnterAction.Equals(ca)).ToList();
			}
			else
			{
				tmpList = this.possibleSequences.Where(c => c.ActionSequence[currentSequenceIndex].Equals(ca)).ToList();
			}
			return tmpList;
		}

	}
}
