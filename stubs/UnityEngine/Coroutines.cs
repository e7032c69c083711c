// Stand-in for the Unity engine's coroutine handles and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Reports done at once unless a condition is set, unlike Unity, whose asynchronous loads
        /// finish over later frames.
        /// </summary>
        internal Func<bool> doneWhen = () => true;
        public bool isDone { get { return doneWhen(); } }
        Action<AsyncOperation> _completed;
        /// <summary>Called at once when the operation is already done, else when it completes (InvokeCompleted).</summary>
        public event Action<AsyncOperation> completed { add { if (isDone) value(this); else _completed += value; } remove { _completed -= value; } }
        internal void InvokeCompleted() { Action<AsyncOperation> handlers = _completed; _completed = null; if (handlers != null) handlers(this); }
    }
}
