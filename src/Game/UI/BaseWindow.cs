/*
 * Base class for UI windows that an external UIManager drives. The manager calls Init and InitEnd,
 * then brackets each show and hide with Before, _Internal_On and After calls, and each step
 * forwards to an empty virtual hook that subclasses override. A lock flag shared by these steps is
 * set from BeforeShow or BeforeHide until the matching After call. Button, collider and
 * background-mask clicks all check that flag, so input is dropped during transitions. Unity
 * lifecycle messages are forwarded to On* hooks after the base tween class runs, and Hide and
 * Close route back through the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.UI.Core;

namespace Game.UI
{
    public abstract class BaseWindow : BaseUITween
    {
        /// <summary>
        /// True from BeforeShow until AfterHide, so it stays true for the whole hide transition.
        /// </summary>
        protected bool m_IsShown;
        /// <summary>
        /// Set during show and hide transitions and by Lock; while true, button, collider and
        /// background-mask clicks never reach their hooks.
        /// </summary>
        protected bool m_IsLock;
        /// <summary>
        /// The current background mask; AfterAddBgMask destroys any earlier one before storing a
        /// new one, so at most one is held.
        /// </summary>
        protected GameObject m_BgMaskObj;
        private UIPoolSet _poolSet;

        protected BaseWindow()
        {

        }

        /// <summary>
        /// windowPanel panel最小深度
        /// </summary>
        public int MinPanelDepth { get; internal set; }

        /// <summary>
        /// window设置，在子类OnInit中初始化
        /// </summary>
        protected UIWindowProperty m_WindowProperty = new UIWindowProperty();
        public UIWindowProperty WindowProperty { get { return m_WindowProperty; } }

        public bool IsShown
        {
            get
            {
                return m_IsShown;
            }
        }

        public bool IsLock
        {
            get
            {
                return m_IsLock;
            }
        }

        public bool HasColliderBg
        {
            get
            {
                return m_BgMaskObj != null;
            }
        }

        protected List<BaseView> m_ViewList = new List<BaseView>();

        #region Init

        internal void Init()
        {
            // Reset on every Init before any subclass hook runs, so OnInit always sees this
            // starting depth.
            MinPanelDepth = 1;
            CheckComponent();

            // Passed by ref so OnInitProperty may replace the whole property object and not just
            // edit it; it runs before OnInit, so OnInit sees the final settings.
            OnInitProperty(ref m_WindowProperty);
            OnInit();
            // Sets the initial texts once here; RefreshLanguage reruns the same hook on demand.
            OnRefreshLanguage();
            _InitView();
        }

        internal void InitEnd()
        {
            OnInitEnd();
        }

        protected override void Awake()
        {
            base.Awake();
            OnAwake();
        }

        protected override void Start()
        {
            base.Start();
            // Buttons are wired in Start, so only the Buttons under the window at that moment get
            // the lock-checked listener, inactive ones included; buttons added later are not
            // routed to OnClickCollider.
            _RegisterBaseEvent();
            OnStart();
        }

        protected override void Update()
        {
            base.Update();
            OnUpdate();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            OnLateUpdate();
        }
        #endregion

        #region Destroy

        protected override void OnDestroy()
        {
            base.OnDestroy();
            OnDestroyWindow();
        }
        #endregion

        #region Private Method
        void _InitView()
        {
        }

        void _RegisterBaseEvent()
        {
            var btns = GetComponentsInChildren<Button>(true);  
            foreach (var ele in btns)
            {
                // Each listener captures its own button, so a click reports that button's
                // GameObject.
                var btn = ele;
                ele.onClick.AddListener(() =>
                {
                    if(!m_IsLock)
                    {
                        OnClickCollider(btn.gameObject);
                    }
                });
            }
        }

        void _OnBoxColliderClick(GameObject go)
        {
            if (!m_IsLock)
            {
                OnClickCollider(go);
            }
        }

        void _OnClickBgMask(GameObject go, PointerEventData eventData)
        {
            if (!m_IsLock)
            {
                OnClickBgMask();
            }
        }

        internal void BeforeShow(UIWindowContextData showData)
        {
            // OnBeforeShow runs before the flags change, so it still sees them as they were before
            // the show began.
            OnBeforeShow(showData);
            m_IsShown = true;
            // Input stays blocked until AfterShow, which covers any show animation run between
            // these calls.
            m_IsLock = true;
        }

        internal void _Internal_OnShow(UIWindowContextData showData)
        {
            OnShow(showData);
        }

        internal void AfterShow(UIWindowContextData showData)
        {
            // Unlocked before OnAfterShow, so the hook already receives clicks; a manual Lock made
            // earlier is also cleared here.
            m_IsLock = false;
            OnAfterShow(showData);

        }

        internal void BeforeHide(UIWindowContextData hideData)
        {
            OnBeforeHide(hideData);
            // Locked only after OnBeforeHide, so that hook still runs with clicks enabled.
            m_IsLock = true;
        }

        internal void _Internal_OnHide(UIWindowContextData hideData)
        {
            OnHide(hideData);
        }

        internal void AfterHide(UIWindowContextData hideData)
        {
            // Both flags clear before OnAfterHide, so the hook sees the window as hidden and
            // unlocked.
            m_IsShown = false;
            m_IsLock = false;
            OnAfterHide(hideData);
        }

        internal void AfterAddBgMask(GameObject bgMaskGo)
        {
            if (bgMaskGo != null)
            {
                // The old mask is destroyed first so only the new object stays referenced; Unity's
                // Destroy takes effect at the end of the frame.
                _RemoveColliderBg();
                m_BgMaskObj = bgMaskGo;
                // Assigns the handler rather than adding it, which replaces any onClick already
                // set on that listener.
                UIEventListener.Get(bgMaskGo).onClick = _OnClickBgMask;
                OnAddBgMask(bgMaskGo);
            }
        }

        void _RemoveColliderBg()
        {
            if (m_BgMaskObj != null)
            {
                UnityEngine.Object.Destroy(m_BgMaskObj);
                m_BgMaskObj = null;
            }
        }

        internal void ResetWindow()
        {
            OnResetWindow();
        }

        internal void RefreshLanguage()
        {
            OnRefreshLanguage();
        }

        internal void InputKeyUpdate()
        {
            // Checked on every call; on Android the back button arrives as Escape.
            // OnAndroidBackDown runs before OnInputKeyUpdate, and neither is gated by the lock.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                OnAndroidBackDown();
            }
            OnInputKeyUpdate();
        }
        #endregion

        #region Protected Virtual Method
        protected virtual void OnInit()
        {
        }

        protected virtual void OnInitEnd()
        {
        }

        protected virtual void OnAddBgMask(GameObject go)
        {
        }

        protected abstract void OnInitProperty(ref UIWindowProperty property);

        protected virtual void OnBeforeShow(UIWindowContextData showData)
        {
        }

        protected virtual void OnShow(UIWindowContextData showData)
        {
        }

        protected virtual void OnAfterShow(UIWindowContextData showData)
        {
        }

        protected virtual void OnBeforeHide(UIWindowContextData hideData)
        {
        }

        protected virtual void OnHide(UIWindowContextData hideData)
        {
        }

        protected virtual void OnAfterHide(UIWindowContextData hideData)
        {
        }

        protected virtual void OnClickCollider(GameObject go)
        {
        }

        protected virtual void OnClickBgMask()
        {
        }

        protected virtual void OnResetWindow()
        {
        }

        protected virtual void OnRefreshLanguage()
        {
        }

        protected virtual void OnInputKeyUpdate()
        {
        }

        protected virtual void OnAndroidBackDown()
        {

        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnLateUpdate()
        {
        }

        protected virtual void OnDestroyWindow()
        {
        }
        #endregion

        #region Public Method

        public void Hide()
        {
            Hide(true);
        }

        public void Hide(bool animate)
        {
            // Each public Hide and Close overload does nothing when this instance is null.
            if(UIManager.InstanceNotAutoCreate != null)
            {
                UIManager.InstanceNotAutoCreate.HideWindow(this, animate);
            }
        }

        public void Hide(Action onComplete)
        {
            if (UIManager.InstanceNotAutoCreate != null)
            {
                UIManager.InstanceNotAutoCreate.HideWindow(this, onComplete);
            }
        }

        public void Close(bool animate = true)
        {
            if(UIManager.InstanceNotAutoCreate != null)
            {
                if(animate)
                {
                    // An animated close hides first and destroys in the completion callback, which
                    // checks the manager again in case it is gone by the time the hide finishes.
                    UIManager.InstanceNotAutoCreate.HideWindow(this, () => { if (UIManager.InstanceNotAutoCreate != null) { UIManager.InstanceNotAutoCreate.DestroyWindow(this); } });
                }
                else
                {
                    UIManager.InstanceNotAutoCreate.DestroyWindow(this);
                }
            }
        }

        public void Lock()
        {
            // A manual lock lasts only until the next AfterShow or AfterHide, since both clear the
            // flag.
            m_IsLock = true;
        }

        public void UnLock()
        {
            m_IsLock = false;
        }
        #endregion

        #region UIPoolSet
        protected UIPoolSet PoolSet
        {
            get
            {
                // Created on first access, which also adds a holder GameObject under this window;
                // a window that never reads PoolSet gets none.
                if (_poolSet == null)
                {
                    _poolSet = new UIPoolSet(this);
                }
                return _poolSet;
            }
        }
        #endregion
    }
}
