/*
 * A MonoBehaviour base for windows and sub-panels. CheckComponent finds and caches the Canvas on
 * the same GameObject and a GraphicRaycaster for it, adding the raycaster if it is missing.
 * Unity's message methods are declared virtual so subclasses can override them and call base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Core
{
    /// <summary> 窗口和子面板公用的MonoBehavior基类 </summary>
    public abstract class BaseWindowComponent : MonoBehaviour
    {
        protected Canvas m_PanelCanvas;                 //窗口面板带有的Canvas组件（如果没有Canvas，UI的Renderer layer和depth将和父节点的值一致）
        protected GraphicRaycaster m_PanelRaycaster;    //窗口面板带有的GraphicRaycaster



        #region -- 属性 --

        public Canvas panelCanvas { get { return m_PanelCanvas; } }

        public GraphicRaycaster panelRaycaster { get { return m_PanelRaycaster; } }

        #endregion

        /// <summary>
        /// This can be called repeatedly: it searches only while a field is still null, and only on
        /// its own GameObject. Without a Canvas no raycaster is added, and the warning is logged on
        /// every call. An added raycaster skips back-facing graphics, and its hits are not blocked
        /// by 2D or 3D objects in front.
        /// </summary>
        protected void CheckComponent()
        {
            if(m_PanelCanvas == null)
            {
                m_PanelCanvas = gameObject.GetComponent<Canvas>();
                if(m_PanelCanvas == null) //要求包含Canvas组件
                {
                    Debug.LogWarning(string.Format("can not find Canvas on window, window = {0}. you should add Canvas component on window's prefab and enable overrideSorting!", GetType().Name));
                }
            }
            if(m_PanelCanvas != null && m_PanelRaycaster == null)
            {
                //UGUI的事件响应
                m_PanelRaycaster = gameObject.GetComponent<GraphicRaycaster>();
                if(m_PanelRaycaster == null)
                {
                    m_PanelRaycaster = gameObject.AddComponent<GraphicRaycaster>();
                    m_PanelRaycaster.ignoreReversedGraphics = true;
                    m_PanelRaycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;
                }
            }
        }

        #region -- MonoBehavior内置方法 --

        /// <summary>
        /// Unity calls these by name; virtual empty bodies let every subclass override them safely
        /// and chain to base.
        /// </summary>
        protected virtual void Awake() { }

        protected virtual void Start() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        protected virtual void Update() { }

        protected virtual void LateUpdate() { }

        protected virtual void OnDestroy() { }

        #endregion
    }
}
