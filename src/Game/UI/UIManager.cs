/*
 * Sets up the scene's UI hierarchy and gives typed access to windows managed by BaseUIManager. On
 * init it finds or instantiates the UI root and its canvas, then finds the UI camera. It creates
 * one layer entry per UIWindowType, whose base depth is the enum value, and registers windows
 * already in the scene, applying show properties to the active ones. Layer containers are created
 * under the root canvas the first time the base class asks for one. The generic Show, Hide, Get
 * and Destroy methods pass a Type to the matching Base_ methods, so windows are addressed by type
 * rather than by instance.
 */
using Game.UI.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Game.UI
{

	public class UIManager : BaseUIManager<UIManager>
    
	{
		/// <summary>
		/// One layer: its container, created on first use, and its base depth.
		/// </summary>
		class WindowRootInfo
		{
			public Transform root;
			public int startDepth;
		}

		#region Fields
		Transform uiRootTrans;
		Canvas m_uiRootCanvas;
		Camera m_uiCamera;
		Camera m_gameCamera;

		//3d, ui层级界面栈
		Dictionary<UIWindowType, WindowRootInfo> m_WindowRootDic = new Dictionary<UIWindowType, WindowRootInfo>();
		#endregion

		#region Properties
		public Canvas Root{ get { return this.m_uiRootCanvas; } }
		public Camera uiCamera{ get { return this.m_uiCamera; } }
		public Camera GameCamera
        {
			get 
			{
				if (m_gameCamera == null)
                {
					m_gameCamera = Camera.main;
				}
				return m_gameCamera;
			}
		}
		#endregion

		#region MonoBehaviour Callback
		/// <summary>
		/// Order matters: the camera lookup, the existing-window scan and the DontDestroyOnLoad
		/// call all read uiRootTrans or m_uiRootCanvas, which InitUIRoot sets. The layer table is
		/// also filled before existing windows are registered.
		/// </summary>
		protected override void OnInit()
		{
			//查找UIRoot
			this.InitUIRoot();		
			//查找UICamera
			this.InitUICamera();
			//初始化WindowRoot
			this.InitWindowRoot();		
			//查找场景存在的Window
			this.InitExistWindows();

            if (uiRootTrans!=null)
            {
			    // Keeps the UI root alive across scene loads, alongside the manager object that
			    // Awake keeps alive.
			    DontDestroyOnLoad(uiRootTrans.gameObject);
            }
			
		}

        protected override void Awake()
        {
            base.Awake();
			DontDestroyOnLoad(gameObject);
		}

        protected override void Update()
        {
            base.Update();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_WindowRootDic.Clear();
        }
        #endregion

        #region Init
        /// <summary>
        /// Lookup order: an object named "UI Root", then the parent of the first root canvas that has
        /// a parent and whose tag is not excluded, then a new instance of the prefab. Throws if no root or no canvas
        /// child is found.
        /// </summary>
        void InitUIRoot()
        {
            // Once a root is known, later calls do nothing.
            if (uiRootTrans == null)
			{
				GameObject uiRootGo = GameObject.Find("UI Root");

				//往上级父节点查找
				if (uiRootGo == null)
				{
					var canvasArr = GameObject.FindObjectsOfType<Canvas>();
					if (canvasArr != null && canvasArr.Length > 0)
                    {
						//找到rootCanvas,排除有Tag的（如：新手）
						for (int i = 0; i < canvasArr.Length; ++i)
						{
							// A root canvas without a parent is skipped, because its parent is
							// what becomes the UI root. Canvases whose tag appears in
							// UIResourceDefine.excludeTagsForUIRoot are also skipped.
							if (canvasArr[i].isRootCanvas && canvasArr[i].transform.parent != null && !Array.Exists(UIResourceDefine.excludeTagsForUIRoot, (x) => { return x.Equals(canvasArr[i].gameObject.tag); }))
							{
								uiRootGo = canvasArr[i].transform.parent.gameObject;
								break;
							}
						}
					}
				}

				if (uiRootGo == null)
				{
					//查找预设对象
					GameObject uiRootPerfab = LoadPrefab(UIResourceDefine.uiRootPrefabPath);
					if (uiRootPerfab != null)
					{
						uiRootGo = GameObject.Instantiate(uiRootPerfab);
						uiRootGo.name = "UI Root";
					}
				}

				if (uiRootGo != null)
				{
					uiRootTrans = uiRootGo.transform;

					for (int i = 0; i < uiRootTrans.childCount; ++i)
					{
						// Only direct children are checked, and the first one that carries a
						// Canvas becomes the root canvas.
						Canvas canvas = uiRootTrans.GetChild(i).GetComponent<Canvas>();
						if (canvas != null)
						{
							m_uiRootCanvas = canvas;
							break;
						}
					}	
				}

				if (uiRootTrans == null)
					throw new System.Exception("UIManager : Can not find UIRoot!");

				if (m_uiRootCanvas == null)
					throw new System.Exception("UIManager : Can not find Canvas Root!");

				
			}
        }

		void InitUICamera()
        {
            // First looks for a direct child named UICamera, then for the first direct child with
            // a Camera. If neither exists, m_uiCamera stays null; TranslatePoint needs it to be
            // found.
            if (uiRootTrans != null)
            {
				//查找节点
				Transform uiCameraTrans = uiRootTrans.Find("UICamera");
				if (uiCameraTrans != null)
				{
					this.m_uiCamera = uiCameraTrans.GetComponent<Camera>();
				}

				//遍历子集
				if (m_uiCamera == null)
				{
					for (int i = 0; i < uiRootTrans.childCount; ++i)
					{
						var uiCameraTemp = uiRootTrans.GetChild(i).GetComponent<Camera>();
						if (uiCameraTemp != null)
						{
							m_uiCamera = uiCameraTemp;
							break;
						}
					}
				}
			}
        }

		void InitWindowRoot()
		{
			UIWindowType[] types = System.Enum.GetValues(typeof(UIWindowType)) as UIWindowType[];
			if (types != null)
			{
				for(int i=0; i< types.Length; ++i)
                {
					// Each layer's startDepth is the integer value of its enum member. Add would
					// throw if this ran twice, and it is only called from OnInit.
					m_WindowRootDic.Add(types[i], new WindowRootInfo() { root = null, startDepth = (int)types[i] });
				}
			}
        }

		void InitExistWindows()
        {
			if (m_uiRootCanvas != null)
            {
				// The list is borrowed from ListPool and returned after the scan. Inactive windows
				// are included, so hidden windows are registered too, but only active ones get
				// their show properties applied.
				var panels = ListPool<BaseWindow>.Pop();
				uiRootTrans.GetComponentsInChildren<BaseWindow>(true, panels);
				if (panels.Count > 0)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						var panel = panels[i];
						this.BeginInitWindow(panel);
						this.EndInitWindow(panel, true);
                        if (panel.gameObject.activeSelf)
                        {
							this.ApplyWindowShowProperty(panel);
						}
					}
				}

				ListPool<BaseWindow>.Push(panels);
			}
		}

        #endregion

        #region Base Core
        protected override Transform GetTargetWindowRoot(UIWindowType windowType)
		{
			if (m_WindowRootDic.TryGetValue(windowType, out WindowRootInfo target))
			{
				if (target.root == null)
                {
					// The container is created the first time a layer is requested: it is named
					// after the type plus Root, parented to the root canvas and stretched to fill
					// it. Later calls return the cached RectTransform, and a type missing from the
					// table gives null.
					var go = new GameObject(windowType.ToString() + "Root");
					UITools.AddChildToTarget(m_uiRootCanvas.transform, go.transform, true, true);
					var rect = go.AddComponent<RectTransform>();
					UITools.FillInCanvas(rect);
					target.root = rect;
				}
				return target.root;
			}
			return null;
		}

		protected override int GetTargetWindowBaseDepth(UIWindowType windowType)
		{
			if (m_WindowRootDic.TryGetValue(windowType, out WindowRootInfo target))
			{
				return target.startDepth;
			}
			// Fallback depth for a type that is not in the table.
			return 1;
		}
		#endregion

		#region Tools
		/// <summary>
		/// 基于GameCamera空间3D世界坐标是否位于左边
		/// </summary>
		/// <param name="worldP"></param>
		/// <returns></returns>
		public bool IsLeft(Vector3 worldP)
		{
			//基于GameCamera
			Vector3 screenPos = this.GameCamera.WorldToScreenPoint(worldP);
			// Compares the point's screen x with half the screen width. On a 1080-pixel-wide
			// screen, x = 500 counts as left and x = 540 does not.
			return screenPos.x < Screen.width * 0.5f;
		}

        /// <summary>
        /// 基于GameCamera空间的世界坐标，转换成UI的世界坐标
        /// </summary>
        /// <param name="worldP"></param>
        /// <returns></returns>
        public Vector3 TranslatePoint(Vector3 worldP)
		{
			// Goes from world to screen with the game camera and back to world with the UI camera.
			// It then replaces z with the z of the canvas plane, so the point lies on the UI.
			Vector3 tuiWorldPos = this.uiCamera.ScreenToWorldPoint(this.GameCamera.WorldToScreenPoint(worldP));
			tuiWorldPos.Set(tuiWorldPos.x, tuiWorldPos.y, this.m_uiRootCanvas.transform.position.z);
			return tuiWorldPos;
		}
		#endregion

		#region UI Interface

        #region Override
		/// <summary>
		/// 直接获取界面
		/// </summary>
		public T GetWindow<T>(bool autoCreateIfNotExist = false, bool autoShowIfNotShown = false) where T : BaseWindow
		{
			var window = base.Base_GetWindow(typeof(T));
			if (window != null)
			{
				// An existing but hidden window is shown only when autoShowIfNotShown is set, and
				// a missing one is created only when autoCreateIfNotExist is set. Both paths use
				// the animated ShowWindow with no context data.
				if (!window.IsShown && autoShowIfNotShown)
				{
					return ShowWindow<T>();
				}
				return window as T;
			}
            else
            {
				if (autoCreateIfNotExist)
				{
					return ShowWindow<T>();
				}
				return null;
			}
		}

		public BaseWindow[] GetAllShownWindows()
		{
			return base.Base_GetAllShownWindows();
		}

		public bool IsWindowShown<T>() where T : BaseWindow
		{
			return base._IsWindowShown(typeof(T));
		}

		/// <summary>
		/// 预先加载界面
		/// </summary>
		public T PreLoadWindow<T>() where T : BaseWindow
		{
			var window = base.Base_PreLoadWindow(typeof(T));
			if (window != null)
				return window as T;
			return null;
		}

		/// <summary>
		/// 打开一个窗口
		/// </summary>
		public T ShowWindow<T>(UIWindowContextData showData = null) where T : BaseWindow
		{
			return ShowWindow<T>(true, showData);
		}

		public T ShowWindow<T>(bool animate, UIWindowContextData showData = null) where T : BaseWindow
		{
			var window = base.Base_ShowWindow(typeof(T), animate, null, showData);
			return window as T;

		}
		public BaseWindow ShowWindow(Type type)
		{
			if (type != null)
				return base.Base_ShowWindow(type, true, null, null);
			else
				return null;
		}

		public T ShowWindow<T>(Action onComplete, UIWindowContextData showData = null) where T : BaseWindow
		{
			var window = base.Base_ShowWindow(typeof(T), true, onComplete, showData);
			return window as T;
		}

        public void ShowWindowDelay<T>(float delay, UIWindowContextData showData = null) where T : BaseWindow
		{
			StartCoroutine(_ShowWindowDelay<T>(delay, showData));
		}

		IEnumerator _ShowWindowDelay<T>(float delay, UIWindowContextData showData) where T : BaseWindow
		{
			// Negative delays are clamped to zero. The coroutine belongs to this component, so it
			// stops if the manager is destroyed.
			if (delay < 0)
			{
				delay = 0;
			}
			yield return new WaitForSeconds(delay);
			ShowWindow<T>(showData);
		}
		/// <summary>
		/// 关闭一个窗口
		/// </summary>
		public void HideWindow(BaseWindow window, bool animate = true, UIWindowContextData hideData = null)
		{
			if (window != null)
			{
				// Hiding goes by the window's runtime type, not by the instance passed in.
				Base_HideWindow(window.GetType(), animate, null, hideData);
			}
		}

		public void HideWindow(BaseWindow window, Action onComplete, UIWindowContextData hideData = null)
		{
			if (window != null)
			{
				Base_HideWindow(window.GetType(), true, onComplete, hideData);
			}
		}

		public void HideWindow<T>(bool animate = true, UIWindowContextData hideData = null) where T : BaseWindow
		{
			Base_HideWindow(typeof(T), animate, null, hideData);
		}

		public void HideWindow<T>(Action onComplete, UIWindowContextData hideData = null) where T : BaseWindow
		{
			Base_HideWindow(typeof(T), true, onComplete, hideData);
		}

		public void HideWindowAndDestroy<T>() where T : BaseWindow
		{
			// Destruction waits one frame after the hide completion callback instead of running
			// inside it.
			HideWindow<T>(() => {
				StartCoroutine(_DelayDestroy<T>());
			}, null);
		}

		IEnumerator _DelayDestroy<T>() where T : BaseWindow
        {
			yield return null;
			DestroyWindow<T>();
		}

		/// <summary>
		/// 关闭所有窗口
		/// </summary>
		public void HideAllWindow(bool includeFixed = false)
		{
			Base_HideAllWindow(includeFixed);
		}

		/// <summary>
		/// 销毁界面
		/// </summary>
		public void DestroyWindow(BaseWindow window)
		{
			if (window != null)
			{
				Base_DestroyWindow(window.GetType());
			}
		}
		public void DestroyWindow<T>() where T : BaseWindow
		{
			Base_DestroyWindow(typeof(T));
		}

		public void DestroyAllWindow()
        {
			Base_DestroyAllWindow();
		}

		/// <summary>
		/// 重置
		/// </summary>
		public void ResetWindow<T>() where T : BaseWindow
		{
			base.Base_ResetWindow(typeof(T));
		}

		/// <summary>
		/// 刷新界面上的语言
		/// </summary>
		void RefreshAllWindowsLanguage()
		{
			var dic = UnitySingleton<UIManager>.Instance.AllWindowsDic;
			foreach (KeyValuePair<int, BaseWindow> kv in dic)
			{
				// Every registered window is refreshed, whether it is shown or not.
				kv.Value.RefreshLanguage();
			}
		}
		#endregion

		public BaseWindow GetCurrentTopWindow()
        {
			return base.Base_GetCurrentTopWindow();
		}
        #endregion

    }
}

namespace Game.UI
{
	/// <summary>
	/// 窗口属性
	/// </summary>
	public class UIWindowProperty
	{
		public UIWindowType windowType = UIWindowType.Normal;			//所属层级
		public UIWindowBgMaskMode bgMaskMode;			//遮罩模式
		public float bgMaskAlpha = 0.6f;				//遮罩透明度
		public bool dontDestroy;			//是否永久存在
		
	}
}
