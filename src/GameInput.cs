/*
 * Collects keyboard and gamepad axes, on-screen hold buttons, virtual joysticks and touch gestures
 * into per-frame masks of VirtualButton flags, driven by the inputConfigs table. Update moves
 * currentButtonState into lastButtonState and rebuilds it from each row. Swipe and tap events from
 * TouchInput set bits in a separate swipe mask, which LateUpdate moves and clears. IsButtonDown,
 * IsButtonUp and IsButtonHold compare the previous and current masks, while GetButtonRaw and
 * GetButtonState read per-row axis and hold values. Joystick mode and the fire-button switch are
 * loaded from PlayerPrefs in Awake and written back when their properties change.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameInput : BindableMonoBehaviour
{
	public const float defaultSensitivityValue = 50f;
	public const string FloatInputMode = "FloatJoysticker";
	public const string SwitchFire = "SwitchFire";

	[Serializable]
	public class InputConfig
	{
		/// <summary>
		/// One row of the input table: input is the flag this row raises, axisInput selects how
		/// Update reads the row, axisName is the Unity Input axis or button name, and swipeInput,
		/// when not None, binds the same flag to a gesture.
		/// </summary>
		public VirtualButton input;
		public AxisInput axisInput;
		public string axisName;
		public SwipeInput swipeInput;

		/// <summary>
		/// axisRaw is written only for Vector rows and isDown only by hold handling; GetButtonRaw
		/// and GetButtonState return these from the first row whose input equals the requested
		/// flag.
		/// </summary>
		internal float axisRaw;
		internal bool isDown;

		/// <summary>
		/// Records whether a Hold row is held from an on-screen button or from a key, so a key
		/// release cannot end a UI hold and a key press is ignored while the UI holds the row.
		/// </summary>
		internal HoldInputSource inputSource;
	}

	public enum AxisInput
	{
		None,
		Negative,
		Positive,
		Button,
		Vector,
		Hold
	}

	public enum SwipeInput
	{
		None,
		SwipeUp,
		SwipeDown,
		SwipeLeft,
		SwipeRight,
		SingleTap,
		DoubleTap
	}

	/// <summary>
	/// Values are powers of two so one mask can hold several pressed buttons at once; for example
	/// Attack|Fire is 16|1024 = 1040.
	/// </summary>
	[Flags]
	public enum VirtualButton
	{
		None = 0,

		Horizontal = 1,
		Vertical = 2,

		Up = 4,
		Down = 8,

		Attack = 16,
		SkillA = 32,
		SkillB = 64,
		AttackB = 128,
		ShootX = 256,
		ShootY = 512,
		Fire = 1024,
		SkillC = 2048,
		Roll = 4096,
	}

	public enum HoldInputSource
	{
		None,
		UI,
		Key,
	}

	public enum JoystickerMode
	{
		Fixed,
		Floating,
		FixedFloating
	}

	public enum ButtonState
	{
		Attack,
		Collect,
		Interactable,
	}

	public InputConfig[] inputConfigs;
	public TouchInput touchInput;
	public EventSystem eventSystem;
	public float holdMinTime = 0.1f;
	public float holdMaxTime = 0.2f;
	public bool enableDebug;

	public int windowID = 2;
	public Rect windowRect = new Rect(10, 10, 500, 100);

	public Action CancelJoysticker;
	public Action ChangeSensitivity;

	JoystickerMode joysticker;

	private bool switchFireButton;

	/// <summary>
	/// The button pair is shifted and cleared at the start of Update, while the swipe pair is
	/// shifted in LateUpdate, so a gesture bit lasts from its event to the end of that frame.
	/// </summary>
	VirtualButton currentButtonState;
	VirtualButton lastButtonState;
	VirtualButton currentSwipeState;
	VirtualButton lastSwipeState;

	private float sensitivityValue = defaultSensitivityValue;

	public float SensitivityValue
	{
		get { return sensitivityValue; }
		set { SetProperty(ref sensitivityValue, value); }
	}

	[SerializeField]
	private bool enableInput;

	private bool enableUIInput;
	public bool EnableUIInput
	{
		get { return enableUIInput; }
		set
		{
			// The EventSystem's enabled flag is written only when it differs from value; the
			// backing field is stored either way.
			if (eventSystem.enabled != value)
			{
				eventSystem.enabled = value;
			}

			enableUIInput = value;
		}
	}

	public bool SwitchFireButton
	{
		get { return switchFireButton; }
		set
		{
			// PlayerPrefs is written only when SetProperty returns true, so assigning the current
			// value again stores nothing.
			if (SetProperty(ref switchFireButton, value))
			{
				PlayerPrefs.SetInt(SwitchFire, switchFireButton ? 1 : 0);
			}
		}
	}

	public JoystickerMode Joysticker
	{
		get { return joysticker; }
		set
		{
			// The mode is stored as its int value under FloatInputMode, which
			// GetJoystickerInputFlag reads back in Awake.
			if (SetProperty(ref joysticker, value))
			{
				PlayerPrefs.SetInt(FloatInputMode, (int)joysticker);
			}
		}
	}

	/// <summary>
	/// Gates all reading: SetButton, GetButtonRaw, GetButtonState and the edge queries return early
	/// or report nothing while this is false.
	/// </summary>
	public bool EnableInput
	{
		get { return enableInput; }
		set
		{
			enableInput = value;
		}
	}

	private Vector2 joystickInput;

	private bool isJoyinput;

	private Vector2 fireJoystickInput;

	private bool isFireJoyinput;

	/// <summary>
	/// Set by an on-screen joystick through this setter. While IsJoyinput is true, Update copies x
	/// and y into the Horizontal and Vertical rows and then zeroes them, so each value is consumed
	/// once and must be set again every frame to keep moving.
	/// </summary>
	public Vector2 JoystickInput
	{
		get { return joystickInput; }
		set { SetProperty(ref joystickInput, value); }
	}

	public bool IsJoyinput
	{
		get
		{
			return isJoyinput;
		}
		set { SetProperty(ref isJoyinput, value); }
	}

	/// <summary>
	/// Same one-shot handoff as JoystickInput, but read by the ShootX and ShootY Vector rows while
	/// IsFireJoyinput is true.
	/// </summary>
	public Vector2 FireJoystickInput
	{
		get { return fireJoystickInput; }
		set { SetProperty(ref fireJoystickInput, value); }
	}

	public bool IsFireJoyinput
	{
		get
		{
			return isFireJoyinput;
		}
		set { SetProperty(ref isFireJoyinput, value); }
	}

	bool holdingDefense;
	bool holdingAttack;
	bool holdingAttackB;
	bool holdingFire;

	/// <summary>
	/// Setting true marks every SkillB row as held from the UI, so Update follows this flag and
	/// ignores that row's key. Setting false leaves the source as UI until the next Update sees the
	/// false flag and resets it.
	/// </summary>
	public bool HoldingDefense
	{
		get
		{
			return holdingDefense;
		}
		set
		{
			SetProperty(ref holdingDefense, value);

			if (!holdingDefense)
				return;

			for (int a = 0; a < inputConfigs.Length; a++)
			{
				InputConfig item = inputConfigs[a];

				if (item.input != VirtualButton.SkillB)
					continue;
				item.inputSource = HoldInputSource.UI;
			}
		}
	}

	/// <summary>
	/// Same as HoldingDefense, but for Attack rows; HoldingAttackB and HoldingFire below do the
	/// same for AttackB and Fire rows.
	/// </summary>
	public bool HoldingAttack
	{
		get
		{
			return holdingAttack;
		}
		set
		{
			SetProperty(ref holdingAttack, value);

			if (!holdingAttack)
				return;

			for (int a = 0; a < inputConfigs.Length; a++)
			{
				InputConfig item = inputConfigs[a];

				if (item.input != VirtualButton.Attack)
					continue;
				item.inputSource = HoldInputSource.UI;
			}
		}
	}

	public bool HoldingAttackB
	{
		get
		{
			return holdingAttackB;
		}
		set
		{
			SetProperty(ref holdingAttackB, value);

			if (!holdingAttackB)
				return;

			for (int a = 0; a < inputConfigs.Length; a++)
			{
				InputConfig item = inputConfigs[a];

				if (item.input != VirtualButton.AttackB)
					continue;
				item.inputSource = HoldInputSource.UI;
			}
		}
	}

	public bool HoldingFire
	{
		get { return holdingFire; }
		set
		{
			SetProperty(ref holdingFire, value);

			if (!holdingFire)
				return;

			for (int a = 0; a < inputConfigs.Length; a++)
			{
				InputConfig item = inputConfigs[a];

				if (item.input != VirtualButton.Fire)
					continue;
				item.inputSource = HoldInputSource.UI;
			}
		}
	}

	private ButtonState collectState;
	/// <summary>
	/// IsCollectState is derived from this value, so its change is announced as well.
	/// </summary>
	public ButtonState CollectState
	{
		get { return collectState; }
		set
		{
			SetProperty(ref collectState, value);

			NotifyPropertyChanged("IsCollectState");
		}
	}

	/// <summary>
	/// True for both Collect and Interactable. Setting it can only choose Collect or Attack; it
	/// writes the field directly and then announces both property names.
	/// </summary>
	public bool IsCollectState
	{
		get
		{
			return collectState != ButtonState.Attack;
		}
		set
		{
			if (value)
				collectState = ButtonState.Collect;
			else
				collectState = ButtonState.Attack;

			NotifyPropertyChanged("CollectState");
			NotifyPropertyChanged("IsCollectState");
		}
	}

	/// <summary>
	/// Looks up display text by the enum name, such as "Floating"; ChangeLeftInput and
	/// ChangeRightInput announce this property after changing the mode.
	/// </summary>
	public string JoystickerName { get { return GameDataSet.Instance.GetHintText(joysticker.ToString()); } }

	public ICommand AttackCommand { get; set; }
	public ICommand DefendCommand { get; set; }

	public ICommand DashCommand { get; set; }

	public ICommand AttackBCommand { get; set; }

	public ICommand FireCommand { get; set; }

	public ICommand LeftCommand { get; private set; }

	public ICommand RightCommand { get; private set; }

	static GameInput instance;

	/// <summary>
	/// Returns the cached instance, or searches the scene with FindObjectOfType when none is
	/// cached; it logs and returns null when no GameInput exists.
	/// </summary>
	public static GameInput Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(GameInput)) as GameInput;
				if (!instance)
					Debug.Log("Can not find GameInput instance");
			}
			return instance;
		}
	}

	/// <summary>
	/// Clearing the cache makes the next Instance access search the scene again.
	/// </summary>
	void OnDisable()
	{
		instance = null;
	}

	void Awake()
	{
		instance = this;

		// Overwrites any serialized eventSystem with the scene's EventSystem, which EnableUIInput
		// then toggles.
		eventSystem = FindObjectOfType<EventSystem>();

		touchInput.OnSwipe += HandleSwipe;
		touchInput.OnDoubleTap += HandleDoubleTap;
		touchInput.OnSingleTap += HandleSingleTap;

		// Each of these four commands sets one bit in currentButtonState, and the bit stays until
		// the next Update clears the mask; AcceptInput is passed as the second argument to each.
		AttackCommand = new RelayCommand(() => { SetButton(VirtualButton.Attack, true, ref currentButtonState); }, AcceptInput);
		DefendCommand = new RelayCommand(() => { SetButton(VirtualButton.SkillB, true, ref currentButtonState); }, AcceptInput);
		DashCommand = new RelayCommand(() => { SetButton(VirtualButton.SkillA, true, ref currentButtonState); }, AcceptInput);
		FireCommand = new RelayCommand(() => { SetButton(VirtualButton.Fire, true, ref currentButtonState); }, AcceptInput);
		LeftCommand = new RelayCommand(ChangeLeftInput);
		RightCommand = new RelayCommand(ChangeRightInput);

		// Assigning the fields directly bypasses the setters, so loading does not write the values
		// back to PlayerPrefs.
		joysticker = GetJoystickerInputFlag();
		switchFireButton = GetSwitchFireFlag();

		BindingManager.Instance.AddSource(this, "GameInput");
	}

	void OnDestroy()
	{
		touchInput.OnSwipe -= HandleSwipe;
		touchInput.OnDoubleTap -= HandleDoubleTap;
		touchInput.OnSingleTap -= HandleSingleTap;
		BindingManager.Instance.RemoveSource(this);
	}

	void Update()
	{
		// Shifting before clearing is what lets IsButtonDown and IsButtonUp detect edges; bits set
		// after this point, by the rows below or by commands and SetButtonState, stay until the
		// next Update.
		lastButtonState = currentButtonState;
		currentButtonState = VirtualButton.None;

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];

			if ((item.axisInput == AxisInput.Negative)
				|| (item.axisInput == AxisInput.Positive)
				|| item.axisInput == AxisInput.Vector)
			{
				float axisValue = Input.GetAxisRaw(item.axisName);

				// Negative and Positive rows act as digital buttons driven by the axis sign:
				// axisValue -0.4 on a Negative row sets its flag, while 0 sets nothing.
				if ((item.axisInput == AxisInput.Negative && axisValue < 0)
					|| (item.axisInput == AxisInput.Positive && axisValue > 0))
				{
					SetButton(item.input, true, ref currentButtonState);
				}
				else if (item.axisInput == AxisInput.Vector)
				{
					if (item.input == VirtualButton.Horizontal
						|| item.input == VirtualButton.Vertical)
					{
						// While the on-screen joystick is active it overrides the Unity axis for
						// this row, and the consumed component is zeroed; otherwise the raw axis
						// value is used.
						if (isJoyinput && item.input == VirtualButton.Horizontal)
						{
							item.axisRaw = joystickInput.x;
							joystickInput.x = 0;
						}
						else if (isJoyinput && item.input == VirtualButton.Vertical)
						{
							item.axisRaw = joystickInput.y;
							joystickInput.y = 0;
						}
						else
						{
							item.axisRaw = axisValue;
						}

						// Horizontal and Vertical rows are finished here; the Button and Hold
						// checks below cannot match a Vector row anyway.
						continue;
					}

					if (item.input == VirtualButton.ShootX
						|| item.input == VirtualButton.ShootY)
					{
						if (isFireJoyinput && item.input == VirtualButton.ShootX)
						{
							item.axisRaw = fireJoystickInput.x;
							fireJoystickInput.x = 0;
						}
						else if (isFireJoyinput && item.input == VirtualButton.ShootY)
						{
							item.axisRaw = fireJoystickInput.y;
							fireJoystickInput.y = 0;
						}
						else
						{
							item.axisRaw = axisValue;
						}
					}
				}
			}

			// Button rows set their flag while the Unity button is held; a release needs no
			// handling because the mask is rebuilt every frame.
			if (item.axisInput == AxisInput.Button && Input.GetButton(item.axisName))
				SetButton(item.input, true, ref currentButtonState);

			if (item.axisInput == AxisInput.Hold)
			{
				// A row held from the UI skips the key checks for this frame.
				if (UpdateUIButtonHoldState(item))
					continue;

				// A key press claims the row for the key; only a release of a key-owned row clears
				// it.
				if (Input.GetButtonDown(item.axisName))
				{
					item.isDown = true;
					item.inputSource = HoldInputSource.Key;
				}
				else if (item.inputSource == HoldInputSource.Key
					&& Input.GetButtonUp(item.axisName)
					&& item.isDown)
				{
					item.isDown = false;
					item.inputSource = HoldInputSource.None;
				}

				// The held state is applied again every frame because the mask was cleared at the
				// top of Update.
				SetButton(item.input, item.isDown, ref currentButtonState);
			}
		}
	}

	bool AcceptInput()
	{
		return enableInput;
	}

	/// <summary>
	/// For a UI-held SkillB, AttackB, Attack or Fire row, copies the matching Holding flag into the
	/// mask and into isDown. Returns true while the row is still held; once the flag is false it
	/// resets the source to None and returns false, so Update's key checks run in that same frame.
	/// </summary>
	bool UpdateUIButtonHoldState(InputConfig item)
	{
		if (item.inputSource == HoldInputSource.UI && item.input == VirtualButton.SkillB)
		{
			SetButton(item.input, holdingDefense, ref currentButtonState);
			item.isDown = holdingDefense;

			if (holdingDefense)
			{
				item.inputSource = HoldInputSource.UI;
				return true;
			}
			else
				item.inputSource = HoldInputSource.None;
		}

		if (item.inputSource == HoldInputSource.UI && item.input == VirtualButton.AttackB)
		{
			SetButton(item.input, holdingAttackB, ref currentButtonState);
			item.isDown = holdingAttackB;

			if (holdingAttackB)
			{
				item.inputSource = HoldInputSource.UI;
				return true;
			}
			else
				item.inputSource = HoldInputSource.None;
		}

		if (item.inputSource == HoldInputSource.UI && item.input == VirtualButton.Attack)
		{
			SetButton(item.input, holdingAttack, ref currentButtonState);
			item.isDown = holdingAttack;

			if (holdingAttack)
			{
				item.inputSource = HoldInputSource.UI;
				return true;
			}
			else
				item.inputSource = HoldInputSource.None;
		}

		if (item.inputSource == HoldInputSource.UI && item.input == VirtualButton.Fire)
		{
			SetButton(item.input, holdingFire, ref currentButtonState);
			item.isDown = holdingFire;

			if (holdingFire)
			{
				item.inputSource = HoldInputSource.UI;
				return true;
			}
			else
				item.inputSource = HoldInputSource.None;
		}

		return false;
	}

	void LateUpdate()
	{
		// After this shift, a gesture that set a bit this frame is reported by IsButtonUp during
		// the next frame.
		lastSwipeState = currentSwipeState;
		currentSwipeState = VirtualButton.None;
	}

	/// <summary>
	/// Sets the flag when pressed and clears it otherwise: state 1040 (Attack|Fire) with Fire
	/// released becomes 1040 &amp; ~1024 = 16. Does nothing while input is disabled.
	/// </summary>
	void SetButton(VirtualButton button, bool pressed, ref VirtualButton state)
	{
		if (!enableInput)
			return;

		if (pressed)
			state |= button;
		else
			state &= ~button;
	}

	void SetButtonHoldState(VirtualButton button, bool release)
	{
		if (!enableInput)
			return;

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];

			if (item.input != button)
				continue;

			if (item.isDown == release)
				break;
			item.isDown = release;
			SetButton(item.input, item.isDown, ref currentButtonState);
		}
	}

	/// <summary>
	/// Every row bound to the matching gesture sets its flag, so several rows may share one
	/// gesture; a direction that converts to None matches nothing, because rows with
	/// SwipeInput.None are skipped.
	/// </summary>
	void HandleSwipe(TouchInput.SwipeDirection direction)
	{
		SwipeInput swipeInput = ConvertToSwipeInput(direction);

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];

			if (item.swipeInput == SwipeInput.None)
				continue;

			if (item.swipeInput != swipeInput)
				continue;

			SetButton(item.input, true, ref currentSwipeState);
		}
	}

	/// <summary>
	/// TouchInput raises the single tap for every tap, including the second tap of a double tap, so
	/// rows bound here fire then too.
	/// </summary>
	void HandleSingleTap()
	{
		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];

			if (item.swipeInput != SwipeInput.SingleTap)
				continue;

			SetButton(item.input, true, ref currentSwipeState);
		}
	}

	void HandleDoubleTap()
	{
		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];

			if (item.swipeInput != SwipeInput.DoubleTap)
				continue;

			SetButton(item.input, true, ref currentSwipeState);
		}
	}

	/// <summary>
	/// Unlisted directions are logged and return None, which HandleSwipe then ignores.
	/// </summary>
	SwipeInput ConvertToSwipeInput(TouchInput.SwipeDirection direction)
	{
		SwipeInput swipeInput = SwipeInput.None;

		switch (direction)
		{
		case TouchInput.SwipeDirection.Up:
			swipeInput = SwipeInput.SwipeUp;
			break;
		case TouchInput.SwipeDirection.Down:
			swipeInput = SwipeInput.SwipeDown;
			break;
		case TouchInput.SwipeDirection.Left:
			swipeInput = SwipeInput.SwipeLeft;
			break;
		case TouchInput.SwipeDirection.Right:
			swipeInput = SwipeInput.SwipeRight;
			break;
		case TouchInput.SwipeDirection.None:
			swipeInput = SwipeInput.None;
			break;
		default:
			Debug.LogError("Unhandled swipe direction " + direction);
			break;
		}

		return swipeInput;
	}

	/// <summary>
	/// With no stored key the mode is Fixed; a stored int is cast to the enum unchanged.
	/// </summary>
	JoystickerMode GetJoystickerInputFlag()
	{
		if (!PlayerPrefs.HasKey(FloatInputMode))
			return JoystickerMode.Fixed;

		int flag = PlayerPrefs.GetInt(FloatInputMode);
		return (JoystickerMode)flag;
	}

	/// <summary>
	/// Only a stored 1 means on; a missing key or any other value gives false.
	/// </summary>
	bool GetSwitchFireFlag()
	{
		if (!PlayerPrefs.HasKey(SwitchFire))
			return false;

		int flag = PlayerPrefs.GetInt(SwitchFire);
		return flag == 1;
	}

	/// <summary>
	/// Presses a flag until the next Update clears the mask.
	/// </summary>
	public void SetButtonState(VirtualButton button)
	{
		SetButton(button, true, ref currentButtonState);
	}

	/// <summary>
	/// Matches the row whose input equals the flag exactly, not by bit overlap. The first match
	/// wins, and 0 is returned when no row matches or input is disabled.
	/// </summary>
	public float GetButtonRaw(VirtualButton button)
	{
		if (!enableInput)
			return 0;

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			if (inputConfigs[a].input == button)
			{
				return inputConfigs[a].axisRaw;
			}
		}

		return 0;
	}

	/// <summary>
	/// isDown is kept only by hold handling and the reset paths, so rows of other kinds report
	/// false here.
	/// </summary>
	public bool GetButtonState(VirtualButton button)
	{
		if (!enableInput)
			return false;

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			if (inputConfigs[a].input == button)
			{
				return inputConfigs[a].isDown;
			}
		}

		return false;
	}

	/// <summary>
	/// Down means no bit of button was set last frame and at least one is set now, in either the
	/// button mask or the swipe mask: Attack (16) with last 0 and current 17 gives true.
	/// </summary>
	public bool IsButtonDown(VirtualButton button)
	{
		if (!enableInput)
			return false;

		return (lastButtonState & button) == 0 && (currentButtonState & button) != 0
			|| (lastSwipeState & button) == 0 && (currentSwipeState & button) != 0;
	}

	public bool IsButtonUp(VirtualButton button)
	{
		if (!enableInput)
			return false;

		return (lastButtonState & button) != 0 && (currentButtonState & button) == 0
			|| (lastSwipeState & button) != 0 && (currentSwipeState & button) == 0;
	}

	/// <summary>
	/// Held means set in both frames of the same mask, so a gesture bit counts as held only when
	/// the same gesture fires in two frames in a row.
	/// </summary>
	public bool IsButtonHold(VirtualButton button)
	{
		if (!enableInput)
			return false;

		return (lastButtonState & button) != 0 && (currentButtonState & button) != 0
			|| (lastSwipeState & button) != 0 && (currentSwipeState & button) != 0;
	}

	/// <summary>
	/// Clears the current mask and every row's hold state but keeps lastButtonState, so IsButtonUp
	/// reports the cleared bits until the next Update.
	/// </summary>
	public void CancelAllJoystickerInput()
	{
		if (CancelJoysticker != null)
			CancelJoysticker();

		currentButtonState = VirtualButton.None;

		HoldingAttack = false;
		HoldingFire = false;

		for (int a = 0; a < inputConfigs.Length; a++)
		{
			InputConfig item = inputConfigs[a];
			item.inputSource = HoldInputSource.None;
			item.isDown = false;
		}
	}

	[ContextMenu("Change Input")]
	public void ChangeInputMode()
	{
		// Steps forward through the three modes: FixedFloating (2) + 1 = 3, and 3 % 3 wraps back
		// to Fixed.
		int flag = (int)joysticker + 1;

		Joysticker = (JoystickerMode)(flag % 3);
	}

	void ChangeLeftInput()
	{
		unchecked
		{
			// Adding 2 modulo 3 steps back one mode: Fixed (0) becomes 2 % 3 = FixedFloating, and
			// Floating (1) becomes 3 % 3 = Fixed.
			uint flag = (uint)joysticker + 2;

			Joysticker = (JoystickerMode)(flag % 3);
		}

		NotifyPropertyChanged("JoystickerName");
	}

	void ChangeRightInput()
	{
		unchecked
		{
			uint flag = (uint)joysticker + 1;

			Joysticker = (JoystickerMode)(flag % 3);
		}

		NotifyPropertyChanged("JoystickerName");
	}
}
