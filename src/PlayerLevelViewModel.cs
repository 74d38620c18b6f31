/*
 * Declares a bindable view model with a boolean event field and a nested idle state that only
 * passes its owner and machine to the base State.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelViewModel : BindableMonoBehaviour
{
    private BooleanEvent flyTrigger = new BooleanEvent();

    #region Statements

    private class IdleState : State<PlayerLevelViewModel>
    {
        public IdleState(PlayerLevelViewModel owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }
    }
    #endregion
}
