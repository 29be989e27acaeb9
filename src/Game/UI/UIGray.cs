/*
 * Greys out the Graphic on this object by giving it one gray-shader material shared by all
 * instances. Turning gray off sets the material back to null, the Graphic's default. Also runs in
 * edit mode.
 */
namespace Game.UI
{
   using UnityEngine;
   using UnityEngine.UI;

   /// <summary>
   /// UI Graphic的灰度系统
   /// 将Graphic置灰
   /// </summary>
   [ExecuteInEditMode]
   public class UIGray : MonoBehaviour
   {
      // 灰度Shader
      static Material m_SharedGrayMat;
      // 组件缓存
      Graphic m_Graphic;

      [SerializeField]
      bool m_UseGray = true;
      // 是否启用灰度
      public bool useGray
      {
         set
         {
            // Re-applies only when the value changes, so setting the same value does nothing.
            if (value != m_UseGray)
            {
               m_UseGray = value;
               Apply();
            }
         }
         get
         {
            return m_UseGray;
         }
      }

      void Awake()
      {
         Init();
      }

      void OnEnable()
      {
         Apply();
      }

      void OnDisable()
      {
         if (m_Graphic != null)
         {
            // Cleared whether or not gray was on. OnEnable applies the stored flag again.
            m_Graphic.material = null;
         }
      }

      // 初始化
      void Init()
      {
         if (m_SharedGrayMat == null)
         {
            // Created on the first Init of any instance, then reused by every instance.
            m_SharedGrayMat = new Material(Shader.Find("Game/UI/UIGray"));
         }

         if (m_Graphic == null)
         {
            m_Graphic = GetComponent<Graphic>();
         }
      }

      // 应用生效
      void Apply()
      {
         if (m_Graphic != null)
         {
            m_Graphic.material = m_UseGray ? m_SharedGrayMat : null;
         }
      }

   }

}
