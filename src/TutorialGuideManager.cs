/*
 * Drives the game's guided tutorials: a linear sequence of stages whose position comes from the
 * server as a stage number, plus condition tutorials whose completion is stored on the server as a
 * bitmask of ConditionTutorialStage values. Awake subscribes to the ClientService reply events,
 * then Start's Init builds the lookup dictionaries from the inspector lists and requests the saved
 * stage and flag, whose replies set every step's state. UI objects implementing ITutorialItem
 * register to bind themselves to a matching step, and refreshing that step either advances it at
 * once, turns on the item's own highlight, or opens the shared content panel. Completing steps
 * advances the stage and saves progress back through SetTutorialState or SetTutorialFlag.
 * Registrations made while UnlockingSystem or LevelOverlapPanelEnabled is true are queued and
 * replayed when the flag turns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravetix.ColorRoad;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGuideManager : MonoBehaviour
	{
	/// <summary>
	/// Localization key prefix; GetTutorialContent appends the step type name, so a step type X is
	/// looked up as "Tutorial.X".
	/// </summary>
	public static readonly string TutorialLoacalize = "Tutorial.";
	public static readonly int CustomTutorialSlotID = 1;
	/// <summary>
	/// Seconds ExitContentPanel waits after clearing the animator's "Open" flag before hiding the
	/// panel.
	/// </summary>
	public float delayExitContentTime = 0.5f;
	/// <summary>
	/// Indexed by stage in SetupTutorialStageState, so two entries with the same stage make
	/// Dictionary.Add throw.
	/// </summary>
	public List<TutorialStageState> tutorialConfigData;
	public List<UnlockSystemConfig> unlockSystemData;
	public List<ConditionTutorialStageState> conditionTutorialConfig;
	/// <summary>
	/// Step lists that replace the current stage's steps, applied only on the first stage reply
	/// from the server.
	/// </summary>
	public List<TutorialStepOverrider> overriderConfig;
	public List<ConditionTutorialOverrider> conditionOverriderConfig;
	public Transform renderRoot;
	public Transform hand;
	public Camera renderCamera;
	public Image mask;
	public GameObject contentPanel;
	public Text contentText;
	/// <summary>
	/// Depth given to every position returned by TransformPosition.
	/// </summary>
	public float distance;
	public bool enableDebug;
	/// <summary>
	/// When set, Awake empties all config lists so no registration finds a step, and
	/// CheckConditionStageStateComplete reports every stage as done.
	/// </summary>
	public bool disableForceTutorial;
	/// <summary>
	/// Registrations deferred while UnlockingSystem is true, replayed in queue order when it
	/// becomes false.
	/// </summary>
	internal Queue<Action> pendingRegisterActions;
	internal Queue<Action> pendingConflictActions;
	/// <summary>
	/// When true, entering UnlockingSystem keeps the mask's original color instead of making it
	/// transparent.
	/// </summary>
	internal bool useOpaqueMask;

	public bool LevelOverlapPanelEnabled
		{
		get { return levelOverlapPanelEnabled; }
		// The field is written before the replay so replayed registrations see the flag cleared
		// and do not enqueue into the queue being enumerated.
		set
			{
			if (levelOverlapPanelEnabled == value) return;
			levelOverlapPanelEnabled = value;
			if (!levelOverlapPanelEnabled)
				{
				foreach (var action in pendingConflictActions) action();
				pendingConflictActions.Clear();
				}
			}
		}

	public GuideStageType CurrentStage { get { return currentStage; } }

	public bool UnlockingSystem
		{
		get { return unlockingSystem; }
		// Besides replaying deferred registrations, this shows the mask for the whole unlocking
		// period and hides it afterwards.
		set
			{
			if (unlockingSystem == value) return;
			unlockingSystem = value;
			if (!unlockingSystem)
				{
				foreach (var action in pendingRegisterActions) action();
				pendingRegisterActions.Clear();
				}
			mask.gameObject.SetActive(unlockingSystem);
			if (!useOpaqueMask)
				{ EnableTransparenMask(unlockingSystem); }
			else
				{ mask.color = originalMaskColor; }
			}
		}

	public static TutorialGuideManager Instance
		{
		// Lazily found in the scene; Awake sets it and OnDisable clears it, so the next access
		// after disabling searches again.
		get
			{
			if (!instance) instance = FindObjectOfType<TutorialGuideManager>();
			return instance;
			}
		}

	void Awake()
		{
		// Captured before any call to EnableTransparenMask so the opaque color can be restored
		// later.
		originalMaskColor = mask.color;
		pendingRegisterActions = new Queue<Action>();
		pendingConflictActions = new Queue<Action>();
		// The manager survives scene loads, so its stage state and queues persist across scenes.
		DontDestroyOnLoad(gameObject);
		if (disableForceTutorial)
			{
			tutorialConfigData = new List<TutorialStageState>();
			conditionTutorialConfig = new List<ConditionTutorialStageState>();
			unlockSystemData = new List<UnlockSystemConfig>();
			}
		instance = this;
		// Subscribing here, before Start runs Init and sends the requests, ensures the replies are
		// caught; with no ClientService nothing is subscribed.
		RegisterClientService();
		}

	void Start()
		{
		Init();
		}

	void OnDisable()
		{
		instance = null;
		}

	void OnDestroy()
		{
		UnregisterClientService();
		}

	/// <summary>
	/// The dictionaries hold the same objects as the config lists, so state written through either
	/// view is seen by the other.
	/// </summary>
	private void SetupTutorialStageState()
		{
		stageDictionary = new Dictionary<GuideStageType, TutorialStageState>();
		foreach (var state in tutorialConfigData) { stageDictionary.Add(state.stage, state); }
		conditionStageDictionary = new Dictionary<ConditionTutorialStage, ConditionTutorialStageState>();
		foreach (var state in conditionTutorialConfig) { conditionStageDictionary.Add(state.stage, state); }
		}

	private void RegisterClientService()
		{
		var service = ClientService.Instance;
		if (service == null) return;
		service.ReplyGetTutorialFlagEvent += Client_ReplyGetTutorialFlagEvent;
		service.ReplySetTutorialFlagEvent += Client_ReplySetTutorialFlagEvent;
		service.ReplyGetTutorialStateEvent += Client_ReplyGetTutorialStateEvent;
		service.ReplySetTutorialStateEvent += Client_ReplySetTutorialStateEvent;
		}

	/// <summary>
	/// Rebuilds condition step states from the saved bitmask: a step is Completed when its
	/// ralateConditionStage shares any bit with the flag, e.g. flag 0b0110 and step stage 0b0100
	/// gives Completed. Each stage is then reset to its first step and advanced if that step is
	/// done, MoveNextStep skipping the other completed steps. Unlock entries are marked unlocked by
	/// the same bit test.
	/// </summary>
	private void Client_ReplyGetTutorialFlagEvent(uint flag)
		{
		conditionTutorialFlag = flag;
		foreach (var condition in conditionStageDictionary)
			{
			foreach (var step in condition.Value.stepList)
				{
				if (((step.ralateConditionStage & (ConditionTutorialStage)flag) != 0))
					step.State = MissionState.Completed;
				else
					step.State = MissionState.Uncompleted;
				}
			condition.Value.InitStageData();
			if (condition.Value.currentStepInfo != null && condition.Value.currentStepInfo.State == MissionState.Completed)
				condition.Value.MoveNextStep();
			}

		foreach (var systemConfig in unlockSystemData)
			{
			if ((systemConfig.systemType & (ConditionTutorialStage)flag) != 0)
				systemConfig.unlocked = true;
			else
				systemConfig.unlocked = false;
			}
		}

	private void Client_ReplySetTutorialFlagEvent(MissionResult result, uint flag)
		{
		// Only a confirmed save updates the cached flag that SaveConditonTutorialState builds the
		// next save from; step states are not recomputed here.
		if (result == MissionResult.Success) { conditionTutorialFlag = flag; }
		}

	private void Client_ReplyGetTutorialStateEvent(int state)
		{
		currentStage = (GuideStageType)state;
		// isInit lets the overriders for the saved stage replace its steps.
		RefreshTutorialData(true);
		if (enableDebug)
			Debug.Log("Current stage is " + currentStage);
		}

	private void Client_ReplySetTutorialStateEvent(MissionResult result, int state)
		{
		if (result == MissionResult.Success)
			{
			if (enableDebug)
				Debug.LogFormat("Current stage change from {0} to {1}", currentStage, (GuideStageType)state);
			TutorialStageState current = null;
			// The new stage is ignored while the current stage still counts as uncompleted under
			// its lenient State; a stage missing from the dictionary does not block the move.
			if (stageDictionary.TryGetValue(currentStage, out current) && current.State == MissionState.Uncompleted) return;
			currentStage = (GuideStageType)state;
			RefreshTutorialData();
			}
		}

	private void UnregisterClientService()
		{
		var service = ClientService.Instance;
		if (service == null) return;
		service.ReplyGetTutorialFlagEvent -= Client_ReplyGetTutorialFlagEvent;
		service.ReplySetTutorialFlagEvent -= Client_ReplySetTutorialFlagEvent;
		service.ReplyGetTutorialStateEvent -= Client_ReplyGetTutorialStateEvent;
		service.ReplySetTutorialStateEvent -= Client_ReplySetTutorialStateEvent;
		}

	/// <summary>
	/// Uses enum order: stages before currentStage get all steps Completed, the current and later
	/// ones Uncompleted. On init, each overrider for the current stage assigns its own list object
	/// as the stage's stepList, so the last match wins and later step state lives on the
	/// overrider's items. Finally the current stage's first step is applied to its bound item.
	/// </summary>
	private void RefreshTutorialData(bool isInit = false)
		{
		foreach (var state in tutorialConfigData)
			{
			if (state.stage < currentStage) state.InitStageData(MissionState.Completed);
			else state.InitStageData(MissionState.Uncompleted);
			if (state.stage == currentStage && isInit)
				{
				foreach (var overrider in overriderConfig)
					{
					if (overrider.stageType != currentStage) continue;
					state.stepList = overrider.stepList;
					state.InitStageData(MissionState.Uncompleted);
					}
				}
			}
		TutorialStageState current = null;
		if (!stageDictionary.TryGetValue(currentStage, out current)) return;
		current.currentStepInfo.ApplyStepCommand();
		}

	/// <summary>
	/// Acts only when the item is bound to the stage's current step; without force the step's
	/// target value must be reached. Steps marked savePoint add their bits to the saved server flag
	/// before advancing.
	/// </summary>
	private void CompleteConditionTutorial(ITutorialItem childNode, bool force)
		{
		ConditionTutorialStageState state = null;
		if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out state)) return;
		if (state.currentStepInfo == null || state.currentStepInfo.stepType != childNode.Step) return;
		if (!force && !state.currentStepInfo.CheckConditionSatisfied())
			{
			if (enableDebug)
				Debug.LogFormat("{0}/{1} completed , but other condition not satisfied ", childNode.Stage, childNode.Step);
			return;
			}
		if (enableDebug)
			Debug.LogFormat("{0}/{1} completed ", childNode.Stage, childNode.Step);
		childNode.EnableTutorial = false;
		state.currentStepInfo.State = MissionState.Completed;
		if (state.currentStepInfo.savePoint)
			SaveConditonTutorialState(state.currentStepInfo.ralateConditionStage);
		state.MoveNextStep();
		}

	/// <summary>
	/// Scans steps in order: a Completed step of the same type met before a match rejects
	/// registration, and the first step with the same type and extra value is taken. A step already
	/// bound to another item rejects the new one. After binding, the refresh may advance the step
	/// at once or show it.
	/// </summary>
	bool RegisterConditionChildNode(ITutorialItem childNode)
		{
		ConditionTutorialStageState state = null;
		if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out state)) return false;
		ConditionTutorialStepItem stepItem = null;
		foreach (var step in state.stepList)
			{
			if (step.State == MissionState.Completed && step.stepType == childNode.Step) return false;
			if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
				{
				stepItem = step;
				break;
				}
			}
		if (stepItem == null || stepItem.tutorialItem != null)
			return false;
		stepItem.tutorialItem = childNode;
		childNode.Content = GetTutorialContent(stepItem);
		childNode.EnableTutorial = false;
		childNode.ExtraConditionValue = stepItem.extraValue;
		childNode.CompleteFunction = stepItem.completeFunction;
		RefreshConditionTutorialState(childNode);
		return true;
		}

	/// <summary>
	/// Runs the registration checks without binding anything, giving the result a deferred
	/// registration is expected to have. Here the last matching step is kept.
	/// </summary>
	bool CheckRegisterSuccess(ITutorialItem childNode)
		{
		if (childNode.IsConditionTutorial)
			{
			ConditionTutorialStageState state = null;
			if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out state)) return false;
			ConditionTutorialStepItem stepItem = null;
			foreach (var step in state.stepList)
				{
				if (step.State == MissionState.Completed && step.stepType == childNode.Step) return false;
				if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
					{
					stepItem = step;
					}
				}
			if (stepItem == null || stepItem.tutorialItem != null)
				return false;
			}
		else
			{
			TutorialStageState state = null;
			if (!stageDictionary.TryGetValue(childNode.Stage, out state)) return false;
			TutorialGuideStepItem stepItem = null;
			foreach (var step in state.stepList)
				{
				if (step.State == MissionState.Completed && step.stepType == childNode.Step) return false;
				if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
					{
					stepItem = step;
					}
				}
			if (stepItem == null || stepItem.tutorialItem != null)
				return false;
			}
		return true;
		}

	/// <summary>
	/// Has no effect once the stage's bit is saved; otherwise the override list replaces the steps,
	/// which restart at the first step with every step Uncompleted.
	/// </summary>
	public void ReplaceWithOverrideConfig(ConditionTutorialStage stage)
		{
		if (CheckConditionStageStateComplete(stage)) return;
		foreach (var overrider in conditionOverriderConfig)
			{
			if (overrider.conditionStage != stage) continue;
			ConditionTutorialStageState state = null;
			if (!conditionStageDictionary.TryGetValue(stage, out state)) return;
			state.stepList = overrider.stepList;
			state.InitStageData();
			foreach (var step in state.stepList)
				step.State = MissionState.Uncompleted;
			}
		}

	public bool CheckTutorialEnabled()
		{
		if (disableForceTutorial) return false;
		return false;
		}

	/// <summary>
	/// Only the stage's current step with a matching extra value is handled. If already satisfied,
	/// currentIndex jumps by autoSkipCount and MoveNextStep adds one more, e.g. index 2 with
	/// autoSkipCount 1 moves to 3, then on to 4 or later; the skipped steps keep their state. With
	/// no content text or disableContent the item highlights itself, and DisableView items are
	/// force-completed at once; otherwise the content panel opens.
	/// </summary>
	public void RefreshConditionTutorialState(ITutorialItem childNode)
		{
		ConditionTutorialStageState state = null;
		if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out state)) return;
		if (state.currentStepInfo == null || state.currentStepInfo.stepType != childNode.Step) return;
		if (!childNode.IsSameExtraCondition(state.currentStepInfo.extraValue)) return;
		if (state.currentStepInfo.CheckConditionSatisfied())
			{
			state.currentIndex += state.currentStepInfo.autoSkipCount;
			childNode.EnableTutorial = false;
			state.MoveNextStep();
			}
		else if (string.IsNullOrEmpty(childNode.Content) || state.currentStepInfo.disableContent)
			{
			childNode.EnableTutorial = true;
			if (childNode.DisableView)
				{
				CompleteTutorialStageState(childNode, force: true);
				childNode.EnableTutorial = false;
				}
			}
		else
			EnableContentPanel(childNode);
		}

	/// <summary>
	/// Same decision as the condition version, for the current linear stage only. When satisfied,
	/// steps currentIndex through currentIndex + autoSkipCount are marked Completed, e.g. index 1
	/// with autoSkipCount 2 completes steps 1 to 3, and MoveNextStep continues from 4. currentIndex
	/// + autoSkipCount must stay inside stepList or the indexer throws.
	/// </summary>
	public void RefreshTutorialStageState(ITutorialItem childNode)
		{
		if (currentStage != childNode.Stage) return;
		TutorialStageState state = null;
		if (!stageDictionary.TryGetValue(currentStage, out state)) return;
		if (state.currentStepInfo == null || state.currentStepInfo.stepType != childNode.Step) return;
		if (!childNode.IsSameExtraCondition(state.currentStepInfo.extraValue)) return;
		if (state.currentStepInfo.CheckConditionSatisfied())
			{
			for (int i = state.currentIndex; i <= state.currentIndex + state.currentStepInfo.autoSkipCount; i++) { state.stepList[i].State = MissionState.Completed; }
			state.currentIndex += state.currentStepInfo.autoSkipCount;
			childNode.EnableTutorial = false;
			state.MoveNextStep();
			}
		else if (string.IsNullOrEmpty(childNode.Content) || state.currentStepInfo.disableContent)
			{
			childNode.EnableTutorial = true;
			}
		else
			EnableContentPanel(childNode);
		}

	public void EnableContentPanel(ITutorialItem tutorialItem)
		{
		// Remembered so ExitContentPanel can finish this item once the panel closes.
		currentProcessingItem = tutorialItem;
		contentPanel.SetActive(true);
		contentText.text = currentProcessingItem.Content;
		// Hand and mask are hidden while the text shows.
		hand.gameObject.SetActive(false);
		mask.gameObject.SetActive(false);
		var contentAnimation = contentPanel.GetComponentInChildren<Animator>();
		if (contentAnimation)
			contentAnimation.SetBool("Open", true);
		if (tutorialItem.EnableHightLight)
			tutorialItem.EnableHightLight = true;
		}

	public void DelayExitContentPanel()
		{
		var contentAnimation = contentPanel.GetComponentInChildren<Animator>();
		if (contentAnimation)
			contentAnimation.SetBool("Open", false);
		// Cancels a pending exit, and any other coroutine on this component, so only one close
		// timer runs.
		StopAllCoroutines();
		StartCoroutine(ExitContentPanel());
		}

	/// <summary>
	/// After the delay the panel hides and the item is either unhighlighted or switched to its own
	/// tutorial display; DisableView items are then force-completed.
	/// </summary>
	public IEnumerator ExitContentPanel()
		{
		yield return new WaitForSeconds(delayExitContentTime);
		contentPanel.SetActive(false);
		if (currentProcessingItem != null)
			{
			var item = currentProcessingItem;
			// Cleared before completion, because completing can advance to a step that calls
			// EnableContentPanel and sets a new item, which must not be wiped.
			currentProcessingItem = null;
			if (item.EnableHightLight)
				item.EnableHightLight = false;
			else
				item.EnableTutorial = true;
			if (item.DisableView)
				{
				instance.CompleteTutorialStageState(item, force: true);
				item.EnableTutorial = false;
				}
			}
		}

	public void SaveConditonTutorialState(ConditionTutorialStage stage)
		{
		Debug.Log("Save stage info " + stage.ToString());
		// ORs the stage's bits onto the last confirmed flag, e.g. 0b0001 | 0b0100 sends 0b0101.
		var flag = conditionTutorialFlag | (uint)stage;
		ClientService.Instance.ServerService.SetTutorialFlag(flag);
		}

	public bool CheckConditionStageStateComplete(ConditionTutorialStage stage)
		{
		if (disableForceTutorial) return true;
		// True when any bit of the stage is in the saved flag.
		return (conditionTutorialFlag & (uint)stage) != 0;
		}

	public void ForceEnableCondition(ConditionTutorialStage stage)
		{
		// Matches by exact equality of systemType, not by shared bits.
		foreach (var unlockData in unlockSystemData)
			{
			if (unlockData.systemType == stage)
				{
				unlockData.extraCondition = true;
				}
			}
		}

	/// <summary>
	/// Level of the first entry whose systemType equals the stage exactly; 0 when none matches.
	/// </summary>
	public int GetUnlockCondition(ConditionTutorialStage stage)
		{
		foreach (var unlockData in unlockSystemData)
			if (unlockData.systemType == stage)
				return unlockData.targetLevel;
		return 0;
		}

	public void Init()
		{
		// Dictionaries are built before the requests go out, since the reply handlers read them.
		SetupTutorialStageState();
		var clientService = ClientService.Instance;
		clientService.ServerService.GetTutorialState();
		clientService.ServerService.GetTutorialFlag();
		}

	/// <summary>
	/// Resets runtime state but not the config lists or step states. Backing fields are written
	/// directly, so queued actions are discarded rather than replayed and the mask is not toggled.
	/// The emptied dictionaries make lookups fail until SetupTutorialStageState runs again.
	/// </summary>
	public void Clean()
		{
		if (pendingRegisterActions != null)
			pendingRegisterActions.Clear();
		if (pendingConflictActions != null)
			pendingConflictActions.Clear();
		if (stageDictionary != null)
			stageDictionary.Clear();
		if (conditionStageDictionary != null)
			conditionStageDictionary.Clear();
		conditionTutorialFlag = 0;
		useOpaqueMask = false;
		unlockingSystem = false;
		currentStage = GuideStageType.None;
		currentProcessingItem = null;
		levelOverlapPanelEnabled = false;
		}

	/// <summary>
	/// Projects a world point seen by the given camera to the screen, unprojects it through
	/// renderCamera, then fixes z to distance so results lie on one plane whatever the source
	/// depth.
	/// </summary>
	public Vector3 TransformPosition(Vector3 position, Camera camera)
		{
		var screenPosition = camera.WorldToScreenPoint(position);
		screenPosition.z = 0;
		var worldPosition = renderCamera.ScreenToWorldPoint(screenPosition);
		worldPosition.z = distance;
		return worldPosition;
		}

	public void EnableTransparenMask(bool flag)
		{
		// Alpha 0 keeps the mask object as it is but invisible; false restores the Awake color.
		if (flag)
			{
			var c = mask.color;
			c.a = 0.0f;
			mask.color = c;
			}
		else
			{
			mask.color = originalMaskColor;
			}
		}

	public void DisableHand()
		{
		hand.gameObject.SetActive(false);
		mask.gameObject.SetActive(false);
		}

	/// <summary>
	/// Moves another object into the tutorial render root, sibling index 1 or last when
	/// beforeContent, resets its scale and puts it and all descendants, inactive ones included, on
	/// renderRoot's layer. The hand is not moved.
	/// </summary>
	public void SetPositionIgnoreHand(Vector3 position, Transform other, bool beforeContent = false)
		{
		other.SetParent(renderRoot);
		if (beforeContent)
			other.SetAsLastSibling();
		else
			other.SetSiblingIndex(1);
		other.transform.position = position;
		other.transform.localScale = Vector3.one;
		var transforms = other.GetComponentsInChildren<Transform>(true);
		foreach (var transform in transforms)
			transform.gameObject.layer = renderRoot.gameObject.layer;
		}

	/// <summary>
	/// Like SetPositionIgnoreHand at sibling index 1, but also moves the hand onto the position and
	/// shows hand and mask if the hand was hidden.
	/// </summary>
	public void SetPositionData(Vector3 position, Transform other)
		{
		other.SetParent(renderRoot);
		other.SetSiblingIndex(1);
		other.transform.position = position;
		other.transform.localScale = Vector3.one;
		var transforms = other.GetComponentsInChildren<Transform>(true);
		foreach (var transform in transforms)
			transform.gameObject.layer = renderRoot.gameObject.layer;
		hand.transform.position = position;
		if (!hand.gameObject.activeInHierarchy)
			{
			hand.gameObject.SetActive(true);
			mask.gameObject.SetActive(true);
			}
		}

	/// <summary>
	/// Condition items are routed to CompleteConditionTutorial. A linear item must be bound to the
	/// current stage's current step and, without force, have reached its target. MoveNextStep runs
	/// only while some step is still Uncompleted. When the lenient State is Completed the next
	/// stage number is saved, and the server reply moves currentStage.
	/// </summary>
	public void CompleteTutorialStageState(ITutorialItem childNode, bool force = false)
		{
		if (childNode.IsConditionTutorial)
			{
			CompleteConditionTutorial(childNode, force);
			return;
			}
		if (currentStage != childNode.Stage) return;
		TutorialStageState state = null;
		if (!stageDictionary.TryGetValue(currentStage, out state)) return;
		if (state.currentStepInfo == null || state.currentStepInfo.stepType != childNode.Step) return;
		if (!force && !state.currentStepInfo.CheckConditionSatisfied())
			{
			if (enableDebug)
				Debug.LogFormat("{0}/{1} completed , but other condition not satisfied ", childNode.Stage, childNode.Step);
			return;
			}
		if (enableDebug)
			Debug.LogFormat("{0}/{1} completed ", childNode.Stage, childNode.Step);
		childNode.EnableTutorial = false;
		state.currentStepInfo.State = MissionState.Completed;
		if (state.RealState != MissionState.Completed)
			state.MoveNextStep();
		if (state.State == MissionState.Completed)
			{
			ClientService.Instance.ServerService.SetTutorialState((int)currentStage + 1);
			}
		}

	/// <summary>
	/// Clears the binding of the last matching step, only if that step is bound to this same item.
	/// </summary>
	public void UnRegisterConditionChildNode(ITutorialItem childNode)
		{
		ConditionTutorialStageState state = null;
		if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out state)) return;

		ConditionTutorialStepItem pendingToUnregister = null;
		foreach (var step in state.stepList)
			{
			if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
				pendingToUnregister = step;
			}
		if (pendingToUnregister == null || pendingToUnregister.tutorialItem != childNode) return;
		pendingToUnregister.tutorialItem = null;
		}

	private bool CheckConflictWithLevelPanel(ITutorialItem childNode)
		{
		if (!childNode.IsConditionTutorial) return false;
		return false;
		}

	/// <summary>
	/// While a flag defers registration, a lambda capturing the item repeats this whole call later
	/// and its result is discarded; the caller gets the predicted result now. For linear items, a
	/// Completed step of the same type found first rejects, and otherwise the last matching step is
	/// bound.
	/// </summary>
	public bool RegisterTutorialChildNode(ITutorialItem childNode)
		{
		if (UnlockingSystem)
			{
			pendingRegisterActions.Enqueue(() => RegisterTutorialChildNode(childNode));
			return CheckRegisterSuccess(childNode);
			}
		if (LevelOverlapPanelEnabled && CheckConflictWithLevelPanel(childNode))
			{
			pendingConflictActions.Enqueue(() => RegisterTutorialChildNode(childNode));
			return CheckRegisterSuccess(childNode);
			}
		if (childNode.IsConditionTutorial)
			return RegisterConditionChildNode(childNode);
		TutorialStageState state = null;
		if (!stageDictionary.TryGetValue(childNode.Stage, out state)) return false;
		TutorialGuideStepItem stepItem = null;
		foreach (var step in state.stepList)
			{
			if (step.State == MissionState.Completed && step.stepType == childNode.Step) return false;
			if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
				{
				stepItem = step;
				}
			}
		if (stepItem == null || stepItem.tutorialItem != null)
			return false;
		stepItem.tutorialItem = childNode;
		childNode.Content = GetTutorialContent(stepItem);
		childNode.EnableTutorial = false;
		childNode.ExtraConditionValue = stepItem.extraValue;
		childNode.CompleteFunction = stepItem.completeFunction;
		RefreshTutorialStageState(childNode);
		return true;
		}

	public void UnRegisterTutorialChildNode(ITutorialItem childNode)
		{
		if (childNode.IsConditionTutorial)
			{
			UnRegisterConditionChildNode(childNode);
			return;
			}
		TutorialStageState state = null;
		if (!stageDictionary.TryGetValue(childNode.Stage, out state)) return;

		TutorialGuideStepItem pendingToUnregister = null;
		foreach (var step in state.stepList)
			{
			if (step.stepType == childNode.Step && childNode.IsSameExtraCondition(step.extraValue))
				pendingToUnregister = step;
			}
		if (pendingToUnregister == null || pendingToUnregister.tutorialItem != childNode) return;
		pendingToUnregister.tutorialItem = null;
		}

	public string GetTutorialContent(TutorialGuideStepItem item)
		{
		// The step's own content field is not part of the lookup; text comes from GameDataSet's
		// hint table.
		var content = string.Format("{0}{1}", TutorialLoacalize, item.stepType.ToString());
		return GameDataSet.Instance.GetHintText(content);
		}

	public string GetTutorialContent(ConditionTutorialStepItem item)
		{
		var content = string.Format("{0}{1}", TutorialLoacalize, item.stepType.ToString());
		return GameDataSet.Instance.GetHintText(content);
		}

	/// <summary>
	/// Editor context menu action that replaces the config with one empty stage per GuideStageType,
	/// leaving out None and MaxCount.
	/// </summary>
	[ContextMenu("Init Stage List")]
	void InitStageList()
		{
		tutorialConfigData = new List<TutorialStageState>();
		foreach (var stageType in Enum.GetValues(typeof(GuideStageType)))
			{
			if (((GuideStageType)stageType) == GuideStageType.MaxCount || (GuideStageType)stageType == GuideStageType.None) continue;
			tutorialConfigData.Add(new TutorialStageState((GuideStageType)stageType));
			}
		}

	/// <summary>
	/// Writes every step key to the console; ClickAvatar gets three keys suffixed 1, 2 and 3
	/// instead of the bare one.
	/// </summary>
	static void OutputTutorialKey()
		{
		var sb = new System.Text.StringBuilder();
		foreach (var s in Enum.GetNames(typeof(GuideStepType)))
			{
			if (s == "ClickAvatar")
				{
				sb.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, s,"1"));
				sb.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, s,"2"));
				sb.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, s,"3"));
				}
			else
				{
				sb.AppendLine(string.Format("{0}{1}", TutorialLoacalize, s));
				}
			}

		Console.Write(sb.ToString());
		}
	/// <summary>
	/// One step of a linear stage; tutorialItem is the UI item bound by registration, and the
	/// internal State is not serialized by Unity, being rebuilt from server replies.
	/// </summary>
	[System.Serializable]
	public class TutorialGuideStepItem
		{
		public GuideStepType stepType;
		public string content;
		public int targetValue;
		public int extraValue;
		public KPICompleteFunction completeFunction;
		public int autoSkipCount;
		public bool disableContent;
		public StepImportance stepImportance;
		public ITutorialItem tutorialItem;
		internal bool extraCondition;
		internal MissionState State;

		public void ApplyStepCommand()
			{
			// Unbound steps do nothing; otherwise the same show-or-highlight choice as the refresh
			// methods, through the static instance.
			if (tutorialItem == null) return;
			if (string.IsNullOrEmpty(tutorialItem.Content) || disableContent)
				{
				tutorialItem.EnableTutorial = true;
				if (tutorialItem.DisableView)
					{
					TutorialGuideManager.instance.CompleteTutorialStageState(tutorialItem, force: true);
					tutorialItem.EnableTutorial = false;
					}
				}
			else
				TutorialGuideManager.instance.EnableContentPanel(tutorialItem);
			}

		/// <summary>
		/// True once the bound item's CurrentValue reaches targetValue, e.g. target 3 with
		/// CurrentValue 3; always false when unbound.
		/// </summary>
		public bool CheckConditionSatisfied()
			{
			if (tutorialItem == null) return false;
			if (tutorialItem.CurrentValue < targetValue) return false;
			return true;
			}
		}
	/// <summary>
	/// Step of a condition tutorial; ralateConditionStage links its completion to bits of the
	/// server flag, savePoint saves those bits on completion, and autoMoveNext makes MoveNextStep
	/// apply the next step straight away.
	/// </summary>
	[System.Serializable]
	public class ConditionTutorialStepItem
		{
		public GuideStepType stepType;
		public ConditionTutorialStage ralateConditionStage;
		public string content;
		public int targetValue;
		public int extraValue;
		public KPICompleteFunction completeFunction;
		public int autoSkipCount;
		public bool autoMoveNext;
		public bool savePoint;
		public bool disableContent;
		public StepImportance stepImportance;
		public ITutorialItem tutorialItem;
		internal MissionState State;

		public void ApplyStepCommand()
			{
			if (tutorialItem == null) return;
			if (string.IsNullOrEmpty(tutorialItem.Content) || disableContent)
				{
				tutorialItem.EnableTutorial = true;
				if (tutorialItem.DisableView)
					{
					TutorialGuideManager.instance.CompleteTutorialStageState(tutorialItem, force: true);
					tutorialItem.EnableTutorial = false;
					}
				}
			else
				TutorialGuideManager.instance.EnableContentPanel(tutorialItem);
			}

		public bool CheckConditionSatisfied()
			{
			if (tutorialItem == null) return false;
			if (tutorialItem.CurrentValue < targetValue) return false;
			return true;
			}
		}
	[System.Serializable]
	public class ConditionTutorialStageState
		{
		public ConditionTutorialStage stage;
		public List<ConditionTutorialStepItem> stepList;
		internal ConditionTutorialStepItem currentStepInfo;
		internal int currentIndex;

		public ConditionTutorialStageState()
			{
			stepList = new List<ConditionTutorialStepItem>();
			}


		public ConditionTutorialStageState(ConditionTutorialStage stageType)
			{
			stepList = new List<ConditionTutorialStepItem>();
			stage = stageType;
			}

		/// <summary>
		/// Resets to the first step without touching step states; an empty list leaves index and
		/// current step as they were.
		/// </summary>
		public void InitStageData()
			{
			if (this.stepList.Count == 0) return;
			currentIndex = 0;
			currentStepInfo = stepList[0];
			}

		public void MoveNextStep()
			{
			// Read from the step being left, before the index moves.
			bool nextAutoFlag = currentStepInfo != null ? currentStepInfo.autoMoveNext : false;
			while (true)
				{
				currentIndex++;
				if (currentIndex >= stepList.Count)
					{
					currentStepInfo = null;
					break;
					}
				currentStepInfo = stepList[currentIndex];
				// Completed steps are skipped; running off the end leaves currentStepInfo null.
				// Satisfaction is not checked here.
				if (currentStepInfo.State == MissionState.Uncompleted) break;
				}
			if (currentStepInfo != null && nextAutoFlag)
				{
				var tutorialItem = currentStepInfo.tutorialItem;
				if (tutorialItem == null) return;
				if (!tutorialItem.IsSameExtraCondition(currentStepInfo.extraValue)) return;
				if (string.IsNullOrEmpty(tutorialItem.Content) || currentStepInfo.disableContent)
					{
					tutorialItem.EnableTutorial = true;
					if (tutorialItem.DisableView)
						{
						TutorialGuideManager.instance.CompleteTutorialStageState(tutorialItem, force: true);
						tutorialItem.EnableTutorial = false;
						}
					}
				else
					TutorialGuideManager.instance.EnableContentPanel(tutorialItem);
				}
			}

		/// <summary>
		/// Lenient: decided by the first Uncompleted step, which counts as done when its importance
		/// is Low, e.g. [Completed, Uncompleted Low, Uncompleted High] gives Completed while
		/// RealState gives Uncompleted.
		/// </summary>
		public MissionState State
			{
			get
				{
				foreach (var step in stepList)
					{
					if (step.State == MissionState.Uncompleted && step.stepImportance == StepImportance.Low) return MissionState.Completed;
					if (step.State == MissionState.Uncompleted) return MissionState.Uncompleted;
					}
				return MissionState.Completed;
				}
			}

		/// <summary>
		/// Uncompleted if any step at all is Uncompleted.
		/// </summary>
		public MissionState RealState
			{
			get
				{
				foreach (var step in stepList)
					{
					if (step.State == MissionState.Uncompleted) return MissionState.Uncompleted;
					}
				return MissionState.Completed;
				}
			}
		}
	[System.Serializable]
	public class TutorialStageState
		{
		public GuideStageType stage;
		public List<TutorialGuideStepItem> stepList;
		internal TutorialGuideStepItem currentStepInfo;
		internal int currentIndex;

		public TutorialStageState()
			{
			stepList = new List<TutorialGuideStepItem>();
			}


		public TutorialStageState(GuideStageType stageType)
			{
			stepList = new List<TutorialGuideStepItem>();
			stage = stageType;
			}

		/// <summary>
		/// Puts every step into the given state and restarts at the first; an empty list changes
		/// nothing.
		/// </summary>
		public void InitStageData(MissionState completeState)
			{
			if (this.stepList.Count == 0) return;
			currentIndex = 0;
			currentStepInfo = stepList[0];
			foreach (var step in stepList)
				step.State = completeState;
			}

		/// <summary>
		/// Walks forward from the next step: each already satisfied step is completed along with
		/// its autoSkipCount followers and skipped, and the first unsatisfied one is applied and
		/// becomes current. E.g. from index 0, step 1 satisfied with autoSkipCount 1 completes
		/// steps 1 and 2, then step 3 is checked. Unbound steps are never satisfied, so the walk
		/// stops at them.
		/// </summary>
		public void MoveNextStep()
			{
			while (true)
				{
				currentIndex++;
				if (currentIndex >= stepList.Count)
					{
					currentStepInfo = null;
					break;
					}
				currentStepInfo = stepList[currentIndex];
				if (currentStepInfo.CheckConditionSatisfied())
					{
					for (int i = currentIndex; i <= currentIndex + currentStepInfo.autoSkipCount; i++) { stepList[i].State = MissionState.Completed; }
					currentIndex += currentStepInfo.autoSkipCount;
					}
				else
					{
					currentStepInfo.ApplyStepCommand();
					break;
					}
				}
			}

		public MissionState State
			{
			get
				{
				foreach (var step in stepList)
					{
					if (step.State == MissionState.Uncompleted && step.stepImportance == StepImportance.Low) return MissionState.Completed;
					if (step.State == MissionState.Uncompleted) return MissionState.Uncompleted;
					}
				return MissionState.Completed;
				}
			}

		public MissionState RealState
			{
			get
				{
				foreach (var step in stepList)
					{
					if (step.State == MissionState.Uncompleted) return MissionState.Uncompleted;
					}
				return MissionState.Completed;
				}
			}
		}
	/// <summary>
	/// unlocked is set from the server flag bits, targetLevel is returned by GetUnlockCondition,
	/// and extraCondition is set by ForceEnableCondition.
	/// </summary>
	[System.Serializable]
	public class UnlockSystemConfig
		{
		public ConditionTutorialStage systemType;
		public ConditionTutorialStage relateCondition;
		public int targetLevel;
		internal bool unlocked;
		internal bool extraCondition;
		}
	[System.Serializable]
	public class TutorialStepOverrider
		{
		public GuideStageType stageType;
		public List<TutorialGuideStepItem> stepList;
		}
	/// <summary>
	/// Used by ReplaceWithOverrideConfig to swap a condition stage's steps.
	/// </summary>
	[System.Serializable]
	public class ConditionTutorialOverrider
		{
		public ConditionTutorialStage conditionStage;
		public List<ConditionTutorialStepItem> stepList;
		}

	private bool unlockingSystem;
	private Color originalMaskColor;
	/// <summary>
	/// Set from server replies; decides which linear stage accepts refreshes and completions.
	/// </summary>
	GuideStageType currentStage;
	Dictionary<GuideStageType, TutorialStageState> stageDictionary;
	Dictionary<ConditionTutorialStage, ConditionTutorialStageState> conditionStageDictionary;
	/// <summary>
	/// Last bitmask confirmed by the server; the base for the next save.
	/// </summary>
	uint conditionTutorialFlag;
	/// <summary>
	/// Item whose text the content panel shows, or null when closed.
	/// </summary>
	ITutorialItem currentProcessingItem;
	bool levelOverlapPanelEnabled;

	static TutorialGuideManager instance;
	}
