// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): coroutines, Invoke, print; Coroutine and WaitForSeconds.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool mAwoken, mEnabled, mStarted;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { mOwner = this, mRoutine = routine };
            Engine.sCoroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { routine.mDone = true; }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.sInvokes.RemoveAll(i => i.mOwner == this); }
        public void CancelInvoke(string methodName) { Engine.sInvokes.RemoveAll(i => i.mOwner == this && i.mMethod == methodName); }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mDone;
        int mResumeFrame;
        double mResumeTime;
        Coroutine mWaitFor;

        internal bool Ready { get { return !mDone && Engine.sFrame >= mResumeFrame && Engine.Due(mResumeTime) && (mWaitFor == null || mWaitFor.mDone); } }

        // Runs to the next yield and notes what it waits for: a frame, scaled seconds or a nested coroutine.
        internal void Step()
        {
            mWaitFor = null;
            mResumeTime = 0;
            mResumeFrame = Engine.sFrame + 1;
            bool more;
            try
            {
                more = mRoutine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                // A coroutine waiting on this one goes on in the same frame.
                mDone = true;
                foreach (Coroutine c in Engine.sCoroutines.ToArray())
                    if (c.mWaitFor == this && !c.mDone && c.mOwner)
                        c.Step();
                return;
            }
            // Any other yielded value, null included, resumes on the next frame; in Unity a
            // WaitForEndOfFrame resumes later in the same frame, and an AsyncOperation waits until
            // it completes.
            object y = mRoutine.Current;
            if (y is WaitForSeconds)
                mResumeTime = Engine.sTime + ((WaitForSeconds)y).mSeconds;
            else if (y is Coroutine)
                mWaitFor = (Coroutine)y;
            else if (y is IEnumerator)
                mWaitFor = mOwner.StartCoroutine((IEnumerator)y);
        }
    }
}
