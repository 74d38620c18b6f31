using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A node of the tutorial on an object that a step points at. It registers with
/// TutorialGuideManager while the object is shown; while its step is on, the hand points at the
/// object and the object's view is drawn over the mask. A tap on the object, or the value at path
/// as it changes, counts toward the step's target, and the step completes once the target is
/// reached.
/// </summary>
public class TutorialItem : MonoBehaviour, ITutorialItem, IPointerDownHandler
	{
	public GuideStageType stage;
	public GuideStepType step;
	public bool isConditionTutorial;
	public ConditionTutorialStage conditionStage;
	public int extraValue;
	public bool disableView;
	public Transform view;
	public string path;

	public GuideStageType Stage { get { return stage; } }

	public GuideStepType Step { get { return step; } }

	public bool IsConditionTutorial { get { return isConditionTutorial; } }

	public ConditionTutorialStage ConditionStage { get { return conditionStage; } }

	public string Content { get; set; }

	public bool EnableHightLight { get; set; }

	public bool DisableView { get { return disableView; } }

	public int CurrentValue { get { return currentValue; } }

	public int ExtraConditionValue { set { extraValue = value; } }

	public KPICompleteFunction CompleteFunction { set { completeFunction = value; } }

	public bool EnableTutorial
		{
		get { return enableTutorial; }
		set
			{
			if (enableTutorial == value) return;
			enableTutorial = value;
			if (disableView) return;
			if (enableTutorial)
				TutorialGuideManager.Instance.SetPositionData(transform.position, view);
			else
				{
				view.SetParent(transform);
				TutorialGuideManager.Instance.DisableHand();
				}
			}
		}

	/// <summary>
	/// The value read at path; each change counts as a use.
	/// </summary>
	public int Value
		{
		set { Use(value); }
		}

	public bool IsSameExtraCondition(int value)
		{
		return extraValue == value;
		}

	public void OnPointerDown(PointerEventData eventData)
		{
		if (binding == null) Use(1);
		}

	void OnEnable()
		{
		if (!string.IsNullOrEmpty(path))
			{
			binding = new Binding(path, this, "Value", Binding.BindingMode.OneWay);
			binding.Bind();
			}
		registered = TutorialGuideManager.Instance.RegisterTutorialChildNode(this);
		}

	void OnDisable()
		{
		if (binding != null)
			{
			binding.Unbind();
			binding = null;
			}
		// On quit the guide may be gone before the objects it points at.
		if (TutorialGuideManager.Instance == null) return;
		EnableTutorial = false;
		TutorialGuideManager.Instance.UnRegisterTutorialChildNode(this);
		registered = false;
		}

	void Use(int value)
		{
		currentValue = completeFunction == KPICompleteFunction.Accumulate ? currentValue + value : value;
		if (registered)
			TutorialGuideManager.Instance.CompleteTutorialStageState(this);
		}

	int currentValue;
	bool enableTutorial;
	bool registered;
	KPICompleteFunction completeFunction;
	Binding binding;
	}
