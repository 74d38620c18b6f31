using Dravetix.ColorRoad;
using UnityEngine;

/// <summary>
/// What can be eaten in a round: where it is, its level, the exp it gives, and its removal.
/// </summary>
public interface IItemsDataInfo
{
    Vector3 TargetPosition { get; }
    int GetItemLevel();
    int GetRewardExp();
    void Kill();
}

/// <summary>
/// A hole that others can hunt.
/// </summary>
public interface IHole
{
    Vector3 TargetPosition { get; }
    bool IsDead { get; }
}

/// <summary>
/// A target a robot locks so that no other robot chases it.
/// </summary>
public interface IEatableTarget
{
    void LockTarget(bool flag);
}

/// <summary>
/// An item that is drawn into a hole when eaten.
/// </summary>
public interface IAdsorbed
{
}

/// <summary>
/// An item whose animation the level manager keeps track of.
/// </summary>
public interface IAnimatedItem
{
}

/// <summary>
/// A pool that takes its objects back.
/// </summary>
public interface IObjectPool
{
    void SetFreeObject(GameObject instance);
}

/// <summary>
/// An object a pool hands out: it knows its pool and is set up each time it is taken.
/// </summary>
public interface IPooledObject
{
    IObjectPool Pool { get; set; }
    void InitInstance();
}

public enum PositionMonitorTargetType
{
    Invalid,
    Enemy,
    Tornado
}

/// <summary>
/// A hole the off-screen monitor points at.
/// </summary>
public interface IPositionMonitorTarget
{
    Vector3 TargetPosition { get; }
    PositionMonitorTargetType MonitorType { get; }
    void ChangeVisibleState(bool visible);
}

/// <summary>
/// A node of the tutorial on an object that a step points at: the step it stands for, its text, its
/// hand shown while the step is on, and the value it counts toward the step's target.
/// </summary>
public interface ITutorialItem
{
    GuideStageType Stage { get; }
    GuideStepType Step { get; }
    bool IsConditionTutorial { get; }
    ConditionTutorialStage ConditionStage { get; }
    string Content { get; set; }
    bool EnableTutorial { get; set; }
    bool EnableHightLight { get; set; }
    bool DisableView { get; }
    int CurrentValue { get; }
    int ExtraConditionValue { set; }
    KPICompleteFunction CompleteFunction { set; }
    bool IsSameExtraCondition(int value);
}

/// <summary>
/// A step that is started once and then reports its progress until it is done.
/// </summary>
public interface ITask
{
    float Progress { get; }
    bool IsDone { get; }
    void StartTask();
}
