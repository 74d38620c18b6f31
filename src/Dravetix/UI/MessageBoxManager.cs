using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.UI
{
    public enum MessageBoxResult
    {
        Yes,
        No
    }

    /// <summary>
    /// Opens message boxes over the screen: each box is the child object of this manager with the
    /// box's name. Boxes opened with Open stack up; pending boxes (toasts) wait until no box is
    /// open, by priority.
    /// </summary>
    public class MessageBoxManager : MonoBehaviour
    {
        public class MessageBoxArgs
        {
            public string messageText;
            public Action<MessageBoxResult> resultCallback;
        }

        private class OpenBox
        {
            public string name;
            public MessageBoxArgs args;
            public int priority;
        }

        private readonly List<OpenBox> stack = new List<OpenBox>();
        private readonly List<OpenBox> pending = new List<OpenBox>();
        private readonly Dictionary<string, Action> stateEvents = new Dictionary<string, Action>();

        private static MessageBoxManager instance;

        public static MessageBoxManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(MessageBoxManager)) as MessageBoxManager;

                    if (!instance)
                    {
                        Debug.Log("Can not find MessageBoxManager instance");
                    }
                }

                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDisable()
        {
            instance = null;
        }

        private void Update()
        {
            if (stack.Count == 0 && pending.Count > 0)
            {
                var box = pending[0];
                pending.RemoveAt(0);
                Show(box);
            }
        }

        private void Show(OpenBox box)
        {
            stack.Add(box);
            SetVisible(box.name, true);

            Action onOpen;
            if (stateEvents.TryGetValue(box.name, out onOpen))
            {
                onOpen();
            }
        }

        private void SetVisible(string name, bool visible)
        {
            var box = transform.Find(name);
            if (box == null)
            {
                Debug.LogWarningFormat("No message box {0}", name);
                return;
            }

            box.gameObject.SetActive(visible);
        }

        public void Open(string name, MessageBoxArgs args)
        {
            Show(new OpenBox { name = name, args = args });
        }

        /// <summary>
        /// Closes the box on top.
        /// </summary>
        public void CloseCurrentMessagebox(bool immediately)
        {
            if (stack.Count == 0)
                return;

            var box = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            SetVisible(box.name, false);
        }

        /// <summary>
        /// Opens the box once no other box is open; a lower priority number opens first.
        /// </summary>
        public void PendingOpen(string name, MessageBoxArgs args, int priority)
        {
            var box = new OpenBox { name = name, args = args, priority = priority };
            int index = pending.FindIndex(item => item.priority > priority);
            pending.Insert(index < 0 ? pending.Count : index, box);
        }

        /// <summary>
        /// Closes a pending box if it is open, or takes it off the waiting list.
        /// </summary>
        public void ClosePending(string name, bool immediately)
        {
            int index = stack.FindIndex(item => item.name == name);
            if (index >= 0)
            {
                stack.RemoveAt(index);
                SetVisible(name, false);
                return;
            }

            pending.RemoveAll(item => item.name == name);
        }

        /// <summary>
        /// onOpen runs every time the box opens.
        /// </summary>
        public void RegisterStateEvent(string name, Action onOpen)
        {
            stateEvents[name] = onOpen;
        }

        /// <summary>
        /// A button of the box on top answers it.
        /// </summary>
        public void Reply(MessageBoxResult result)
        {
            if (stack.Count == 0)
                return;

            var args = stack[stack.Count - 1].args;
            if (args != null && args.resultCallback != null)
            {
                args.resultCallback(result);
            }
        }
    }
}
