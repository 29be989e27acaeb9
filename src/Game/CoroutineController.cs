using UnityEngine;
using System.Collections;

namespace Game
{
    public class CoroutineController : UnitySingleton<CoroutineController>
    {
        #region Life Cycle
        protected override void OnInit()
        {
            // The whole host object survives scene loads and is hidden from the hierarchy.
            DontDestroyOnLoad(this.gameObject);
            this.gameObject.hideFlags = HideFlags.HideInHierarchy;
        }
        #endregion

        /// <summary>
        /// Please use StopCoroutine to find your coroutine controlling.
        /// 在 运行期间 运行协程，如果协程 执行完 或者 终止（调用StopCoroutine）则会自动回收 “CoroutineInfo”对象。
        /// 如果你不便于直接控制协程，可以用此来创建一个可由 StopCoroutine 来管理/终止的协程。
        /// </summary>
        public static CoroutineInfo CreateCoroutine(IEnumerator coroutine)
        {
            // A null coroutine gives null, so callers must check before calling Start.
            if (coroutine != null)
            {
                return new CoroutineInfo(coroutine);
            }

            return null;
        }

        /// <summary>
        /// 延迟执行函数
        /// </summary>
        /// <param name="action">要执行的动作</param>
        /// <param name="delay">等待时长，小于 0 时直接 delay = 0</param>
        public void DelayDoAction(float delay, System.Action action)
        {
            DelayDoAction(delay, false, action);
        }

        /// <summary>
        /// 延迟执行函数
        /// </summary>
        /// <param name="action">要执行的动作</param>
        /// <param name="delay">等待时长，小于 0 时直接 delay = 0</param>
        public void DelayDoAction(float delay, bool realtime, System.Action action)
        {
            if (action != null)
            {
                // Runs on this object, so the action is lost if the controller is destroyed before
                // the delay ends.
                StartCoroutine(_DelayDoAction(delay, realtime, action));
            }
        }

        /// <summary>
        /// 延迟执行函数
        /// </summary>
        IEnumerator _DelayDoAction(float delay, bool realtime, System.Action action)
        {
            if (realtime)
            {
                // Real-time waits ignore Time.timeScale, so they still run while the game is
                // paused with a scale of 0.
                yield return new WaitForSecondsRealtime(Mathf.Max(0f, delay));
            }
            else
            {
                // Negative delays clamp to 0, which still waits one frame before the action.
                yield return new WaitForSeconds(Mathf.Max(0f, delay));
            }

            if (action != null)
            {
                action();
            }
        }
    }
}
