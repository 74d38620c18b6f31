/*
 * A stack of screen names whose top entry is the screen shown. PushState hides the old top before
 * showing the new one. PopState does the reverse but never removes the bottom entry, and Start
 * pushes initialState when one is set. Panels are shown and hidden by name beside the stack
 * without changing it. Awake sets the instance and OnDisable clears it, so Instance searches the
 * scene only when neither has set it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.UI.MenuStates
{
    /// <summary>
    /// The menu's screen states, kept as a stack: each state and each panel is the child object of
    /// this manager with its name. Entering a state shows its object and leaving it hides it, with
    /// the events registered for it.
    /// </summary>
    public class ScreenManagerEx : MonoBehaviour
    {
        public string initialState;

        /// <summary>
        /// The bottom entry comes first and the last entry is the state shown; nothing stops a name
        /// from being pushed twice.
        /// </summary>
        private readonly List<string> states = new List<string>();
        private readonly Dictionary<string, Action> enterEvents = new Dictionary<string, Action>();
        private readonly Dictionary<string, Action> exitEvents = new Dictionary<string, Action>();

        private static ScreenManagerEx instance;

        public static ScreenManagerEx Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ScreenManagerEx)) as ScreenManagerEx;

                    if (!instance)
                    {
                        Debug.Log("Can not find ScreenManagerEx instance");
                    }
                }

                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            if (!string.IsNullOrEmpty(initialState))
            {
                PushState(initialState);
            }
        }

        private void OnDisable()
        {
            instance = null;
        }

        /// <summary>
        /// A state with no registered action, or one registered with null, raises nothing.
        /// </summary>
        private void Raise(Dictionary<string, Action> events, string state)
        {
            Action action;
            if (events.TryGetValue(state, out action) && action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Visibility changes before the action runs, so an exit or enter action already sees the
        /// object hidden or shown.
        /// </summary>
        private void Leave(string state)
        {
            SetVisible(state, false);
            Raise(exitEvents, state);
        }

        private void Enter(string state)
        {
            SetVisible(state, true);
            Raise(enterEvents, state);
        }

        private void SetVisible(string name, bool visible)
        {
            // Find matches a direct child by name, or a path such as "A/B". A missing screen is
            // only logged, so PushState and PopState still change the stack.
            var child = transform.Find(name);
            if (child == null)
            {
                Debug.LogWarningFormat("No screen {0}", name);
                return;
            }

            child.gameObject.SetActive(visible);
        }

        public void PushState(string state)
        {
            if (states.Count > 0)
            {
                Leave(states[states.Count - 1]);
            }

            states.Add(state);
            Enter(state);
        }

        public void PopState()
        {
            // With one state or none, nothing happens. For example, from [Main, Shop] a pop hides
            // Shop and shows Main again, and further pops do nothing.
            if (states.Count < 2)
                return;

            Leave(states[states.Count - 1]);
            states.RemoveAt(states.Count - 1);
            Enter(states[states.Count - 1]);
        }

        public void OpenPanel(string panel)
        {
            SetVisible(panel, true);
        }

        public void ClosePanel(string panel)
        {
            SetVisible(panel, false);
        }

        /// <summary>
        /// Registering the same state again replaces both of its actions, and passing null for one
        /// of them clears it.
        /// </summary>
        public void RegisterStateEvent(string state, Action onEnter, Action onExit)
        {
            enterEvents[state] = onEnter;
            exitEvents[state] = onExit;
        }
    }
}
