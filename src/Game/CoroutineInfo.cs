/*
 * Wraps an enumerator so it can be paused, resumed and stopped from outside while it runs as a
 * coroutine on the CoroutineController singleton. Start launches CallWrapper, which advances the
 * wrapped enumerator one step per resume and yields null while paused. Once its loop ends, whether
 * because the enumerator ran out or because of Stop, it raises onFinished.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class CoroutineInfo
    {
        public delegate void FinishedDelegate();
        public event FinishedDelegate onFinished;

        IEnumerator m_Coroutine;

        bool m_Running;
        bool m_Paused;

        public CoroutineInfo(IEnumerator coroutine)
        {
            m_Coroutine = coroutine;
        }

        public bool isRunning { get { return m_Running; } }
        public bool isPaused { get { return m_Paused; } }

        public Coroutine Start()
        {
            if (!m_Running)
            {
                m_Running = true;
                return CoroutineController.Instance.StartCoroutine(CallWrapper());
            }

            return null;
        }

        public void Pause()
        {
            m_Paused = true;
        }

        public void Unpause()
        {
            m_Paused = false;
        }

        public void Stop()
        {
            // Takes effect on the wrapper's next resume: the loop ends there, and onFinished still
            // fires.
            m_Running = false;
            m_Paused = false;
        }

        IEnumerator CallWrapper()
        {
            IEnumerator e = m_Coroutine;
            while (m_Running)
            {
                if (m_Paused)
                    yield return null;
                else
                {
                    if (e != null && e.MoveNext())
                    {
                        yield return e.Current;
                    }
                    else
                    {
                        m_Running = false;
                    }
                }
            }

            // invoke the onFinished delegate
            if (onFinished != null)
                onFinished();
        }
    }
}
