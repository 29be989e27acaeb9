/*
 * Keeps one instance per window class, keyed by a hash of its type, plus a subset of those
 * instances that count as shown. It loads prefabs on demand, sets each window's depth and
 * background mask, and runs the show and hide lifecycle hooks, with optional animation. It also
 * tracks the topmost shown window so that the window receives key input every frame. To show a
 * window, Base_ShowWindow calls PrepareToShowWindow. For a new window this goes through
 * CreateWindow, LoadPrefab, GetOrBindScript, BeginInitWindow and EndInitWindow, then
 * ApplyWindowShowProperty, and after that the window is registered as shown. Every change to the
 * shown set calls MarkTopWindowDirty. Subclasses supply the root transform and base depth for each
 * window type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Core
{
    /// <summary>
    /// Each concrete manager passes itself as T, so UnitySingleton&lt;T&gt; is parameterised by the
    /// subclass.
    /// </summary>
    public abstract class BaseUIManager<T> : UnitySingleton<T> where T : BaseUIManager<T>, new()
    {
        #region -- 字段 --

        /// <summary>
        /// CreateWindow fills this through EndInitWindow before a window can be shown, and both
        /// destroy paths remove entries here as well as from m_ShownWindowsDic.
        /// </summary>
        protected Dictionary<int, BaseWindow> m_AllWindowsDic       = new Dictionary<int, BaseWindow>();    //窗口实例Dic
        protected Dictionary<int, BaseWindow> m_ShownWindowsDic     = new Dictionary<int, BaseWindow>();    //当前正打开显示的窗口 <窗口类型, 窗口实例>

        /// <summary>
        /// Base_GetCurrentTopWindow recomputes this lazily: the scan runs only after
        /// MarkTopWindowDirty, not every frame.
        /// </summary>
        private BaseWindow m_TopWindowCache;            //顶层窗口（m_CheckTopWindowFlag用来控制是否要重新获取顶层窗口）
        private bool       m_CheckTopWindowFlag = true; //是否要重新计算顶层窗口

        #endregion

        //抽象类构造函数
        protected BaseUIManager() { }

        #region -- 属性 --

        public Dictionary<int, BaseWindow> AllWindowsDic { get { return m_AllWindowsDic; } }
        #endregion

        #region -- 事件 --

        /// <summary>
        /// 窗口是否已经打开( 参数：窗口对象 ). 在计算完Depth后立刻调用;
        /// </summary>
        public event Action<BaseWindow> onWindowShowImmediate;

        /// <summary>
        /// 窗口是否已经隐藏( 参数：窗口对象 ). 在对窗口进行隐藏后立刻调用;
        /// </summary>
        public event Action<BaseWindow>  onWindowHideImmediate;

        /// <summary>
        /// 窗口被销毁 ( 参数：窗口对象 ). 在对窗口进行销毁后立刻调用;
        /// </summary>
        public event Action<BaseWindow>  onWindowDestroyImmediate;

        #endregion

        #region -- 程序入口 --

        /// <summary>
        /// Runs every frame and forwards key input to the focus window, which is the shown window
        /// with the highest MinPanelDepth. When no window is shown, nothing happens.
        /// </summary>
        protected virtual void Update()
        {
            BaseWindow currentWindow = Base_GetCurrentFocusWindow();
            if (currentWindow != null)
            {
                currentWindow.InputKeyUpdate();
            }
        }

        /// <summary>
        /// Only the dictionaries are cleared here; the window GameObjects themselves are not
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_ShownWindowsDic.Clear();
            m_AllWindowsDic.Clear();
        }

        #endregion

        #region -- 公共API --
 
        #region -- 字典 --
        /// <summary>
        /// The key depends only on the Type, so a window class has exactly one slot in each
        /// dictionary.
        /// </summary>
        private int GenerateWindowId(Type type)
        {
            return type.GetHashCode();
        }

        /// <summary>
        /// 添加窗口到<类型, 窗口实例>
        /// </summary>
        /// <param name="window"></param>
        protected void AddWindow(BaseWindow window)
        {
            if (window != null)
            {
                // The key comes from the window's runtime type. Dictionary.Add throws
                // ArgumentException if a window of the same class is already registered.
                m_AllWindowsDic.Add(GenerateWindowId(window.GetType()), window);
            }
        }


        /// <summary> 将窗口加入已打开的窗口Dic </summary>
        protected void AddShownWindow(BaseWindow shownWindow)
        {
            if (shownWindow != null)
            {
                // Add throws if the type is already shown. Base_ShowWindow avoids this because
                // PrepareToShowWindow returns false for a window that is already shown.
                m_ShownWindowsDic.Add(GenerateWindowId(shownWindow.GetType()), shownWindow);
            }
        }

        #endregion

        #region -- 窗口基础操作 get & preload & show & hide & destroy

        /// <summary> 获取窗口实例 </summary>
        protected BaseWindow Base_GetWindow(Type type)
        {
            BaseWindow window = null;
            if(m_AllWindowsDic.TryGetValue(GenerateWindowId(type), out window))
            {
                return window;
            }
            return null;
        }

        /// <summary> 获取当前所有已打开的窗口 </summary>
        protected BaseWindow[] Base_GetAllShownWindows()
        {
            // When nothing is shown this returns null, not an empty array, so callers must check
            // for null.
            if (m_ShownWindowsDic.Count > 0)
            {
                BaseWindow[] retval = new BaseWindow[m_ShownWindowsDic.Count];
                m_ShownWindowsDic.Values.CopyTo(retval, 0);
                return retval;
            }
            return null;
        }

        /// <summary> 预加载窗口( preLoad = 加载窗口并把它设为不可视. 注意，预加载相当于自行调用了Init()方法 ) </summary>
        protected BaseWindow Base_PreLoadWindow(Type type)
        {
            BaseWindow window = null;
            // When preparation fails (the window is already shown, locked, or could not be
            // created), the window is returned without being deactivated. On success, depth and
            // background are applied and the object is deactivated. Because it is never added to
            // m_ShownWindowsDic, a later Base_ShowWindow still runs the full show sequence.
            if (PrepareToShowWindow(type, out window))
            {
                if (window != null)
                {
                    window.gameObject.SetActive(false);
                }
            }
            return window;
        }

        /// <summary> 显示窗口 </summary>
        /// <param name="type">窗口Type类型</param>
        /// <param name="animate">是否带动画打开窗口.(动画接口IWindowAnimation)</param>
        /// <param name="onComplete">窗口打开完成后的回调</param>
        /// <param name="showData">传递给窗口的上下文数据</param>
        protected BaseWindow Base_ShowWindow(Type type, bool animate, Action onComplete, UIWindowContextData showData)
        {
            BaseWindow window = null;
            // On false, the existing window (or null) is returned with no hooks, no event and no
            // onComplete call, so callers cannot rely on the callback firing.
            if (PrepareToShowWindow(type, out window))
            {
                if (window != null)
                {
                    // BeforeShow runs while the object is still inactive, _Internal_OnShow runs
                    // right after activation, and AfterShow runs last: immediately, or when the
                    // enter animation finishes.
                    window.BeforeShow(showData);
                    window.gameObject.SetActive(true);
                    window._Internal_OnShow(showData);

                    // Animation is used only if it was requested and the window implements
                    // IWindowAnimation; otherwise the show completes instantly.
                    bool needAnimate = false;
                    if(animate)
                    {
                        if (window is IWindowAnimation)
                        {
                            IWindowAnimation animationWindow = window as IWindowAnimation;
                            if (animationWindow != null)
                            {
                                // AfterShow and onComplete are deferred until EnterAnimation
                                // invokes its callback. The shown-state update and
                                // onWindowShowImmediate below still happen right away.
                                animationWindow.EnterAnimation(showData, () =>
                                {
                                    window.AfterShow(showData);

                                    if (onComplete != null)
                                    {
                                        onComplete();
                                    }
                                });
                                needAnimate = true;
                            }
                        }
                    }

                    if (!needAnimate)
                    {
                        window.AfterShow(showData);
                    }

                    // Registration happens before any animation completes, so _IsWindowShown and
                    // the top window reflect the new window immediately.
                    AddShownWindow(window);

                    MarkTopWindowDirty();

                    // Without animation, onComplete runs before onWindowShowImmediate. With
                    // animation, it runs whenever EnterAnimation invokes its callback.
                    if (!needAnimate && onComplete != null)
                    {
                        onComplete();
                    }

                    if (onWindowShowImmediate != null)
                    {
                        onWindowShowImmediate(window);
                    }
                }
            }

            return window;
        }

        /// <summary> 隐藏窗口 </summary>
        /// <param name="type">窗口Type类型</param>
        /// <param name="animate">是否带动画关闭窗口.(动画接口IWindowAnimation)</param>
        /// <param name="onComplete">窗口关闭完成后的回调</param>
        /// <param name="hideData">传递给窗口的上下文数据</param>
        protected void Base_HideWindow(Type type, bool animate, Action onComplete, UIWindowContextData hideData)
        {
            BaseWindow window = null;
            // If the window is not shown or is locked, nothing happens and onComplete is never
            // called.
            if (PrepareToHideWindow(type, out window))
            {
                if (window != null)
                {
                    // BeforeHide always runs now. _Internal_OnHide, deactivation and AfterHide run
                    // either now or inside the exit animation's callback.
                    window.BeforeHide(hideData);

                    bool needAnimate = false;
                    if (animate)
                    {
                        if (window is IWindowAnimation)
                        {
                            IWindowAnimation animationWindow = window as IWindowAnimation;
                            if (animationWindow != null)
                            {
                                // While this animation plays, the GameObject stays active even
                                // though the entry below has already been removed from
                                // m_ShownWindowsDic. During that time the window counts as hidden
                                // for _IsWindowShown and for top-window lookups.
                                animationWindow.ExitAnimation(hideData, () =>
                                {
                                    window._Internal_OnHide(hideData);
                                    window.gameObject.SetActive(false);
                                    window.AfterHide(hideData);

                                    if (onComplete != null)
                                    {
                                        onComplete();
                                    }
                                });
                                needAnimate = true;
                            }
                        }
                    }

                    if (!needAnimate)
                    {
                        window._Internal_OnHide(hideData);
                        window.gameObject.SetActive(false);
                        window.AfterHide(hideData);
                    }

                    // The entry is removed using the requested type's id.
                    m_ShownWindowsDic.Remove(GenerateWindowId(type));

                    MarkTopWindowDirty();

                    if (!needAnimate && onComplete != null)
                    {
                        onComplete();
                    }

                    if (onWindowHideImmediate != null)
                    {
                        onWindowHideImmediate(window);
                    }
                }
            }
        }

        /// <summary> 隐藏所有窗口,includeFixed代表是否关闭fixed类型的窗口 </summary>
        protected void Base_HideAllWindow(bool includeFixed)
        {
            // This path uses no animation and passes null context data. It does not check IsLock
            // and fires no onWindowHideImmediate event. Entries whose value is null are purged as
            // well.
            if (m_ShownWindowsDic.Count > 0)
            {
                // Keys are collected and removed after the loop, because removing entries from a
                // Dictionary while enumerating it throws InvalidOperationException.
                List<int> cacheKeys = new List<int>();
                foreach (var item in m_ShownWindowsDic)
                {
                    BaseWindow window = item.Value;
                    int windowKey = item.Key;
                    if(window != null)
                    {
                        // Fixed windows stay both visible and registered as shown unless
                        // includeFixed is true.
                        if(!includeFixed && window.WindowProperty.windowType == UIWindowType.Fixed)
                        {
                            continue;
                        }
                        window.BeforeHide(null);
                        window._Internal_OnHide(null);
                        window.gameObject.SetActive(false);
                        window.AfterHide(null);
                        cacheKeys.Add(windowKey);
                    }
                    else
                    {
                        cacheKeys.Add(windowKey);
                    }
                }

                for (int i = 0; i < cacheKeys.Count; i++)
                {
                    m_ShownWindowsDic.Remove(cacheKeys[i]);
                }
                cacheKeys.Clear();
                // The cache is marked dirty even if every shown window was skipped as Fixed.
                MarkTopWindowDirty();
            }
        }

        /// <summary> 销毁窗口 </summary>
        protected void Base_DestroyWindow(Type type)
        {
            // A window that was never created is only logged. Destroying skips the hide hooks and
            // ignores IsLock.
            BaseWindow window = Base_GetWindow(type);
            if (window == null)
            {
                Debug.Log(string.Format("the window is not exist, can't destroy it! window = {0}", type.Name));
                return;
            }
            int windowId = GenerateWindowId(type);
            if (_IsWindowShown(windowId))
            {
                m_ShownWindowsDic.Remove(windowId);
            }
            m_AllWindowsDic.Remove(windowId);

            MarkTopWindowDirty();

            // The event fires before Destroy, so handlers still receive a live object.
            if (onWindowDestroyImmediate != null)
            {
                onWindowDestroyImmediate(window);
            }

            // Object.Destroy is deferred to the end of the frame. Unparenting first takes the
            // window out from under its root right away, instead of leaving it among the root's
            // children until then.
            window.transform.SetParent(null);
            UnityEngine.Object.Destroy(window.gameObject);
        }

        /// <summary>
        /// 销毁所有窗口（dontDestroy的窗口除外）
        /// </summary>
        protected void Base_DestroyAllWindow()
        {
            // Windows whose WindowProperty.dontDestroy is set are left in both dictionaries. Null
            // entries are purged. Collection and removal happen in two passes for the same
            // enumeration reason as in Base_HideAllWindow.
            if (m_AllWindowsDic.Count > 0)
            {
                List<int> cacheKeys = new List<int>();
                List<BaseWindow> cacheWindows = new List<BaseWindow>();
                foreach (var item in m_AllWindowsDic)
                {
                    BaseWindow window = item.Value;
                    if (window != null)
                    {
                        if (window.WindowProperty.dontDestroy)
                        {
                            continue;
                        }
                        cacheKeys.Add(item.Key);
                        cacheWindows.Add(window);
                    }
                    else
                    {
                        cacheKeys.Add(item.Key);
                    }
                }
                for (int i = 0; i < cacheKeys.Count; i++)
                {
                    m_AllWindowsDic.Remove(cacheKeys[i]);
                    if(m_ShownWindowsDic.ContainsKey(cacheKeys[i]))
                    {
                        m_ShownWindowsDic.Remove(cacheKeys[i]);
                    }
                }

                MarkTopWindowDirty();
                // The dictionaries are updated and the top-window cache is marked dirty before any
                // destroy event fires, so handlers already see the post-destroy state.
                for (int i = 0; i < cacheWindows.Count; i++)
                {
                    if (onWindowDestroyImmediate != null)
                    {
                        onWindowDestroyImmediate(cacheWindows[i]);
                    }
                    cacheWindows[i].transform.parent = null;
                    UnityEngine.Object.Destroy(cacheWindows[i].gameObject);
                }
            }
        }

        /// <summary> 重置窗口(调用窗口实例的ResetWindow方法) </summary>
        protected void Base_ResetWindow(Type type)
        {
            // This works whether or not the window is shown, but it needs an instance that already
            // exists.
            BaseWindow window = Base_GetWindow(type);
            if (window == null)
            {
                Debug.Log(string.Format("the window is not exist, can't reset it! window = {0}", type.Name));
                return;
            }
            window.ResetWindow();
        }

        #endregion

        #region -- 窗口加载&入子节点实现

        /// <summary> 准备要显示的窗口 </summary>
        private bool PrepareToShowWindow(Type type, out BaseWindow win)
        {
            // Worked outcomes: shown returns false with the existing window; not yet created and
            // creation fails returns false with null; existing and locked returns false with that
            // window; otherwise depth and background are applied and true is returned. IsLock is
            // checked only for existing instances, so a newly created window is never treated as
            // locked.
            win = null;
            //判断窗口是否已经显示
            if (_IsWindowShown(type))
            {
                win = Base_GetWindow(type);
                return false;
            }

            //检查是否存在该窗口实例
            BaseWindow window = Base_GetWindow(type);
            //不存在时，尝试创建窗口实例
            if (window == null)
            {
                // CreateWindow registers the instance in m_AllWindowsDic, so Base_GetWindow finds
                // it even if the show later stops.
                window = CreateWindow(type);
                if (window == null)
                {
                    Debug.LogError(string.Format("CreateWindow() failed! window = {0}", type.Name));
                    return false;
                }
            }
            //锁定状态的窗口不重新显示
            else if(window.IsLock)
            {
                win = window;
                return false;
            }

            //设置窗口的Depth等显示属性
            ApplyWindowShowProperty(window);

            win = window;
            return true;
        }

        /// <summary>
        /// Depth is assigned first, then the background collider is added.
        /// </summary>
        protected void ApplyWindowShowProperty(BaseWindow window)
        {
            AdjustWindowDepth(window);
            AddColliderBgForWindow(window);
        }

        /// <summary> 准备要隐藏的窗口 </summary>
        private bool PrepareToHideWindow(Type type, out BaseWindow win)
        {
            // Returns true only when the window is registered as shown and is not locked.
            win = null;
            //判断窗口是否已经隐藏
            if (!_IsWindowShown(type))
            {
                win = Base_GetWindow(type);
                return false;
            }
            //判断窗口是否是锁定状态
            BaseWindow window = Base_GetWindow(type);
            if (window != null && window.IsLock)
            {
                win = window;
                return false;
            }

            win = window;
            return true;
        }

        /// <summary> 创建窗口 </summary>
        private BaseWindow CreateWindow(Type type)
        {
            //加载游戏物体资源
            string prefabPath = GetPrefabPath(type);
            // When GetPrefabPath fails, prefabPath is null and the failure is reported here as a
            // null prefab.
            GameObject uiPrefab = LoadPrefab(prefabPath);
            if (uiPrefab == null)
            {
                Debug.LogError(string.Format("Loaded window prefab is null! window = {0}, prefabPath = {1}", type.Name, prefabPath));
                return null;
            }

            //生成游戏物体
            GameObject uiObject = UnityEngine.Object.Instantiate(uiPrefab);
            //从生成的ui游戏物体获取脚本
            BaseWindow window = GetOrBindScript(type, uiObject);
            if (window != null)
            {
                // Init runs before the window is parented and registered; InitEnd and the
                // IWindowInit callbacks run after.
                BeginInitWindow(window);
                EndInitWindow(window);
                return window;
            }
            return null;
        }

        private BaseWindow GetOrBindScript(Type type, GameObject uiObject)
        {
            // The as cast yields null if the component is not a BaseWindow, and CreateWindow then
            // returns null.
            Component component = uiObject.GetOrAddComponent(type);
            return component as BaseWindow;
        }

        protected void BeginInitWindow(BaseWindow window)
        {
            if(window != null)
            {
                window.Init();
            }
        }

        /// <summary>
        /// 窗口添加到父节点下，并加入到字典中
        /// </summary>
        protected void EndInitWindow(BaseWindow window, bool isExistOnInit = false)
        {
            if(window != null)
            {
                Transform root = GetTargetWindowRoot(window.WindowProperty.windowType);
                // The window is parented under its type's root before AddWindow, which throws if a
                // window of the same class is already registered.
                root.AddChildToTarget(window.transform, !isExistOnInit, false);
                AddWindow(window);
                window.InitEnd();

                // The list is borrowed from ListPool and returned below. Because the List overload
                // of GetComponentsInChildren is called without includeInactive, IWindowInit
                // components on inactive children are not collected.
                List<IWindowInit> inits = ListPool<IWindowInit>.Pop();
                window.transform.GetComponentsInChildren(inits);
                if(inits.Count > 0)
                {
                    for (int i = 0; i < inits.Count; i++)
                    {
                        inits[i].OnWindowInitEnd();
                    }
                }
                ListPool<IWindowInit>.Push(inits);
            }
        }
        #endregion

        #region -- 窗口Prefab相关 路径 加载 Depth调整 --

        /// <summary> 动态生成窗口时，窗口的Prefab加载路径 </summary>
        private string GetPrefabPath(Type classType)
        {
            // A path is produced only when UIResourceDefine.usePathAttribute is true and the class
            // carries a UIResPathAttribute. When the flag is off, null is returned without a log
            // here.
            if (UIResourceDefine.usePathAttribute)
            {
                if (classType != null)
                {
                    string pathInAttrubute = UIAttributeTools.GetResourcePathFromAttribute<UIResPathAttribute>(classType);
                    if (pathInAttrubute != null)
                    {
                        return pathInAttrubute;
                    }
                    else
                    {
                        Debug.LogError(string.Format("can't get windowPrefabPath from Attribute! windowId = {0}", classType.Name));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 加载窗口的prefab资源
        /// </summary>
        protected virtual GameObject LoadPrefab(string prefabPath)
        {
            // This is virtual, so a subclass can load prefabs from another source.
            return ResourceManager.Instance.Load<GameObject>(prefabPath);
        }

        /// <summary> 调整窗口的Depth </summary>
        private void AdjustWindowDepth(BaseWindow window)
        {
            if(window != null)
            {
                UIWindowType windowType = window.WindowProperty.windowType;
                Transform target = GetTargetWindowRoot(windowType);
                if (target != null)
                {
                    int baseDepth = GetTargetWindowBaseDepth(windowType);
                    // The window goes one above the highest depth under its root, but never below
                    // the base depth. Example: base 100 and max 104 gives 105; base 100 and max 10
                    // gives 100. If the max is int.MaxValue, the +1 wraps to int.MinValue and the
                    // clamp returns the base depth.
                    int targetDepth = Mathf.Clamp(UITools.GetTargetMaxPanelDepth(target.gameObject, false) + 1, baseDepth, int.MaxValue);
                    // The panels are rewritten only when the depth actually changes.
                    if (window.MinPanelDepth != targetDepth)
                    {
                        UITools.SetTargetMinPanelDepth(window.gameObject, targetDepth);
                        window.MinPanelDepth = targetDepth;
                    }
                }
            }
        }

        /// <summary>
        /// 除了无遮挡模式以外，都添加底部collider
        /// </summary>
        private void AddColliderBgForWindow(BaseWindow window)
        {
            if(window != null)
            {
                // This runs on every show; it is skipped when a background already exists or when
                // the mode is None.
                if(window.HasColliderBg)
                {
                    return;
                }
                UIWindowProperty windowProperty = window.WindowProperty;
                if(windowProperty.bgMaskMode == UIWindowBgMaskMode.None)
                {
                    return;
                }

                //添加colliderBG
                GameObject bgObject = null;
                bool isNewCreated = false;
                // Normal passes true and Black passes false to AddBgColliderToTarget, together
                // with the alpha. Any other mode leaves bgObject null and ends in the error below.
                if (windowProperty.bgMaskMode == UIWindowBgMaskMode.Normal)
                {
                    bgObject = UITools.AddBgColliderToTarget(window.gameObject, true, out isNewCreated, windowProperty.bgMaskAlpha);
                }
                else if (windowProperty.bgMaskMode == UIWindowBgMaskMode.Black)
                {
                    bgObject = UITools.AddBgColliderToTarget(window.gameObject, false, out isNewCreated, windowProperty.bgMaskAlpha);
                }

                if(bgObject == null)
                {
                    Debug.LogError(string.Format("AddColliderBgForWindow() failed! window = {0}", window.GetType().Name));
                    return;
                }

                //如果BG是这次创建的，需要给BG添加事件监听
                if(isNewCreated)
                {
                    // A background that was reused rather than created does not receive a second
                    // AfterAddBgMask call.
                    window.AfterAddBgMask(bgObject);
                }
            }
        }
        #endregion

        #region -- 私有工具方法  isShown判断 顶上显示的窗口 --

        /// <summary>
        /// 窗口是否在显示状态中
        /// </summary>
        protected bool _IsWindowShown(Type type)
        {
            return _IsWindowShown(GenerateWindowId(type));
        }
        
        protected bool _IsWindowShown(int id)
        {
            return m_ShownWindowsDic.ContainsKey(id);
        }


        /// <summary> 标记需要重新计算顶层窗口 </summary>
        private void MarkTopWindowDirty()
        {
            // Clearing the cache and raising the flag makes the next Base_GetCurrentTopWindow
            // rescan the shown windows.
            m_CheckTopWindowFlag = true;
            m_TopWindowCache = null;
        }

        /// <summary> 当前层级最高的一个窗口是哪个窗口？ </summary>
        protected BaseWindow Base_GetCurrentTopWindow()
        {
            // The cached value is returned even when it is null, which happens when nothing is
            // shown.
            if (!m_CheckTopWindowFlag)
            {
                return m_TopWindowCache;
            }

            //相同Depth的多个window要求depth值不一样的情况下有优先序
            BaseWindow retVal = null;
            if (m_ShownWindowsDic.Count > 0)
            {
                foreach (var item in m_ShownWindowsDic)
                {
                    BaseWindow window = item.Value;
                    // The comparison is strict, so on equal MinPanelDepth the first window
                    // enumerated wins. Example: depths 100, 105, 105 give the first 105
                    // encountered, and Dictionary enumeration order is not guaranteed.
                    if (retVal == null || window.MinPanelDepth > retVal.MinPanelDepth)
                    {
                        retVal = window;
                    }
                }
            }

            m_TopWindowCache = retVal;
            m_CheckTopWindowFlag = false;

            return retVal;
        }


        /// <summary> 获取当前的焦点窗口 </summary>
        protected BaseWindow Base_GetCurrentFocusWindow()
        {
            //暂返回顶层窗口作为焦点窗口
            return Base_GetCurrentTopWindow();
        }

#endregion

        #endregion
        #region -- 需子类实现的方法 --

        /// <summary> 根据不同窗口类型，返回将窗口挂到哪个根节点下 </summary>
        protected abstract Transform GetTargetWindowRoot(UIWindowType windowType);

        /// <summary> 根据不同窗口类型， 返回窗口挂到根节点下时，Depth的起始深度值 </summary>
        protected abstract int GetTargetWindowBaseDepth(UIWindowType windowType);

        #endregion

}

}
