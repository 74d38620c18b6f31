/*
 * Shows the latest swipe and tap events from the TouchInput on the same GameObject as one
 * comma-separated string. The string is published through the bindable Instructions property and
 * each event is also written to the Unity log.
 */
using Dravetix.DataBinding;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TouchInputDebug : BindableMonoBehaviour
{
	public int maxInstructionNumber = 8;

	string instructions;
	TouchInput touchInput;

	List<string> instructionList;
	StringBuilder sb;

	public string Instructions
	{
		get { return instructions; }
		set { SetProperty(ref instructions, value); }
	}

	void Start()
	{
		sb = new StringBuilder();
		instructionList = new List<string>();
		touchInput = GetComponent<TouchInput>();

		// The handlers are removed again in OnDestroy.
		touchInput.OnSwipe += new System.Action<TouchInput.SwipeDirection>(touchInput_OnSwipe);
		touchInput.OnSingleTap += new System.Action(touchInput_OnSingleTap);
		touchInput.OnDoubleTap += new System.Action(touchInput_OnDoubleTap);

		BindingManager bm = BindingManager.Instance;
		bm.AddSource(this, "TouchInputDebug");
	}

	void OnDestroy()
	{
		// touchInput is assigned only in Start, so it is null if the object is destroyed before
		// Start runs.
		if (touchInput != null)
		{
			touchInput.OnSwipe -= touchInput_OnSwipe;
			touchInput.OnSingleTap -= touchInput_OnSingleTap;
			touchInput.OnDoubleTap -= touchInput_OnDoubleTap;
		}

		BindingManager bm = BindingManager.Instance;

		if (bm != null)
			bm.RemoveSource(this);
	}

	void touchInput_OnDoubleTap()
	{
		SetInstruction("DoubleTap");
	}

	void touchInput_OnSingleTap()
	{
		SetInstruction("SingleTap");
	}

	void touchInput_OnSwipe(TouchInput.SwipeDirection direction)
	{
		// The enum name becomes the entry, for example "Left".
		SetInstruction(direction.ToString());
	}

	void SetInstruction(string instruction)
	{
		// Removal happens before Add once Count reaches the limit, so the list holds at most
		// maxInstructionNumber entries.
		if (instructionList.Count >= maxInstructionNumber)
		{
			instructionList.RemoveAt(0);
		}

		instructionList.Add(instruction);
		Debug.Log(instruction);

		// Resetting Length reuses the same builder on every call; entries SingleTap, DoubleTap and
		// Up produce "SingleTap, DoubleTap, Up".
		sb.Length = 0;

		for (int a = 0; a < instructionList.Count; a++)
		{
			if (a != 0)
				sb.Append(", ");

			sb.Append(instructionList[a]);
		}

		Instructions = sb.ToString();
	}
}
