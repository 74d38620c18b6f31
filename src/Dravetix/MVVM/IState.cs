namespace Dravetix.MVVM
{
    /// <summary>
    /// A state of a HierarchicalStateMachine, known by its name.
    /// </summary>
    public interface IState
    {
        string Name { get; }
        void OnEnter();
        void OnUpdate();
        void OnExit();
    }

    /// <summary>
    /// A state of an owner; its name is its class's name.
    /// </summary>
    public class State<T> : IState
    {
        protected readonly T owner;
        protected readonly HierarchicalStateMachine hsm;

        public State(T owner, HierarchicalStateMachine hsm)
        {
            this.owner = owner;
            this.hsm = hsm;
        }

        public string Name
        {
            get { return GetType().Name; }
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }
    }
}
