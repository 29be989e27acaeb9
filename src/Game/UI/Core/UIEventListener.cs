using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.Core
{
    /// <summary>
    /// Pointer click relay for any UI object, e.g. a window's background mask.
    /// </summary>
    public class UIEventListener : MonoBehaviour, IPointerClickHandler
    {
        public Action<GameObject, PointerEventData> onClick;

        /// <summary> 获取或添加 </summary>
        public static UIEventListener Get(GameObject go)
        {
            return UITools.GetOrAddComponent<UIEventListener>(go);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject, eventData);
            }
        }
    }
}
