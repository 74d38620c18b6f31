namespace Dravetix.MVVM
{
    /// <summary>
    /// A state of a HierarchicalStateMachine.
    /// </summary>
    public interface IState
    {
    }
}
