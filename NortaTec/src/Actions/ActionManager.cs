using System.Collections.Generic;
using NortaTec.Base;

namespace NortaTec.Actions
{
    /// <summary>
    /// Singleton that runs every action: AddAction starts it on a node, Update steps all of them
    /// each tick and drops the finished ones. Scheduler.OnTick drives it.
    /// </summary>
    public sealed class ActionManager
    {
        private static volatile ActionManager instance;
        private static object syncRoot = new object();

        private readonly List<Action> _actions = new List<Action>();

        ActionManager()
        {
        }

        public static ActionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ActionManager();
                    }
                }
                return instance;
            }
        }

        public void AddAction(Action action, Node target)
        {
            action.Target = target;
            _actions.Add(action);
            action.Start();
        }

        public void RemoveAction(Action action)
        {
            _actions.Remove(action);
        }

        public void RemoveAllActionsForTarget(Node target)
        {
            _actions.RemoveAll(a => a.Target == target);
        }

        public void Clear()
        {
            _actions.Clear();
        }

        /// <summary>
        /// Steps a copy of the list, because callbacks inside a step add and remove actions or call
        /// Clear; an action removed by an earlier step in the same tick is not stepped.
        /// </summary>
        public void Update(float dt)
        {
            foreach (Action action in _actions.ToArray())
            {
                if (!_actions.Contains(action))
                    continue;
                action.Step(dt);
                if (action.IsDone)
                {
                    action.Stop();
                    _actions.Remove(action);
                }
            }
        }
    }
}
