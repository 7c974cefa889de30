using System.Collections.Generic;
using UnityEngine;

namespace ZenleVia.Utils.Gameplay.ActionStack
{
    /// <summary>
    /// Runs actions last in, first out: the top action is updated each frame (paused or not), and once it is done it
    /// finishes and is popped, and the one below it goes on.
    /// </summary>
    public class ActionStack : MonoBehaviour
    {
        private readonly Stack<ActionMonoBehaviour> actions = new();
        private readonly HashSet<ActionMonoBehaviour> started = new();

        public void PushAction(ActionMonoBehaviour action)
        {
            actions.Push(action);
            action.OnStart(started.Add(action));
        }

        private void Update()
        {
            if (actions.Count == 0)
                return;

            ActionMonoBehaviour top = actions.Peek();

            if (top.IsDone())
            {
                actions.Pop();
                top.OnFinish();
                return;
            }

            top.OnUpdate();
        }
    }
}
