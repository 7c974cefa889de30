using UnityEngine;

namespace ZenleVia.Utils.Gameplay.ActionStack
{
    /// <summary>
    /// An action that an ActionStack runs: started when pushed, updated while on top, finished once done.
    /// </summary>
    public abstract class ActionMonoBehaviour : MonoBehaviour
    {
        /// <param name="firstTime">True only the first time this action starts.</param>
        public virtual void OnStart(bool firstTime) { }

        public virtual void OnUpdate() { }

        public virtual void OnFinish() { }

        public abstract bool IsDone();
    }
}
