// Stand-in for the engine's MonoBehaviour: coroutines and Invoke, run by EngineLoop's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal float _resumeAt;
        internal Coroutine _waitFor;
        internal IWaitable _waitUntil;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _methodName = methodName;
            _stack.Push(routine);
        }

        // Runs the routine until its next yield; false once it has finished.
        internal bool Step()
        {
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds w) _resumeAt = Time.time + w._seconds;
                else if (y is Coroutine c) _waitFor = c;
                else if (y is IWaitable a) _waitUntil = a;
                else if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                return true;
            }
            _done = true;
            return false;
        }

        internal bool Ready => Time.time >= _resumeAt && (_waitFor == null || _waitFor._done) && (_waitUntil == null || _waitUntil.isDone);
    }

    internal interface IWaitable { bool isDone { get; } }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<(string name, float at)> _invokes = new List<(string, float)>();

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName) =>
            Begin((IEnumerator)EngineLoop.Call(this, methodName, null, true), methodName);

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(this, routine, methodName);
            // The first part runs at once, as in the engine.
            if (c.Step()) _coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(string methodName) => _coroutines.RemoveAll(c => c._methodName == methodName);
        public void StopAllCoroutines() => _coroutines.Clear();

        public void Invoke(string methodName, float time) => _invokes.Add((methodName, Time.time + time));
        public void CancelInvoke() => _invokes.Clear();
        public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.name == methodName);
        public bool IsInvoking(string methodName) => _invokes.Exists(i => i.name == methodName);

        public static void print(object message) => Debug.Log(message);

        // Called by EngineLoop after Update: due invokes, then coroutines that may resume.
        internal void RunScheduled()
        {
            for (int i = 0; i < _invokes.Count; i++)
            {
                if (_invokes[i].at > Time.time) continue;
                string name = _invokes[i].name;
                _invokes.RemoveAt(i--);
                EngineLoop.Call(this, name, null, true);
            }
            // A coroutine started in this frame's Update that yields null is stepped again here in
            // the same frame, unlike Unity, which resumes it on the next frame.
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!_coroutines.Contains(c) || !c.Ready) continue;
                c._waitFor = null;
                c._waitUntil = null;
                if (!c.Step()) _coroutines.Remove(c);
            }
        }
    }
}
