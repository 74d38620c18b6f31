/*
 * Keeps states by name and runs one at a time. Init registers the states and enters the initial
 * one at once. Update first applies a deferred change and then runs the current state's OnUpdate.
 * ChangeState either switches immediately, calling OnExit on the old state and then OnEnter on the
 * new one, or stores the name for the next Update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.MVVM
{
    /// <summary>
    /// Runs one state at a time, by name: Update runs the current state; a change exits the current
    /// state and enters the new one, at once or at the next Update.
    /// </summary>
    public class HierarchicalStateMachine
    {
        private readonly bool enableDebug;
        private readonly GameObject owner;
        private readonly Dictionary<string, IState> states = new Dictionary<string, IState>();
        private IState current;
        private string pending;

        public HierarchicalStateMachine(bool enableDebug, GameObject owner)
        {
            this.enableDebug = enableDebug;
            this.owner = owner;
        }

        public string CurrentStateName
        {
            get { return current == null ? null : current.Name; }
        }

        public void Init(List<IState> list, string initialState)
        {
            foreach (var state in list)
            {
                // Dictionary.Add throws on two states with the same name, which for State<T> means
                // two instances of one class.
                states.Add(state.Name, state);
            }

            ChangeState(initialState, true);
        }

        public void Update()
        {
            if (pending != null)
            {
                var name = pending;
                // Cleared before changing, so a deferred ChangeState made inside the new state's
                // OnEnter stays pending until the following Update.
                pending = null;
                ChangeState(name, true);
            }

            if (current != null)
            {
                current.OnUpdate();
            }
        }

        public void ChangeState(string name, bool immediately)
        {
            if (!immediately)
            {
                // Only the latest deferred request counts; an earlier one that has not yet been
                // applied is overwritten.
                pending = name;
                return;
            }

            if (enableDebug)
            {
                Debug.LogFormat("{0}: {1} -> {2}", owner.name, CurrentStateName, name);
            }

            if (current != null)
            {
                current.OnExit();
            }

            // An unknown name throws KeyNotFoundException here, after OnExit has already run, and
            // the old state stays current.
            current = states[name];
            current.OnEnter();
        }
    }
}
