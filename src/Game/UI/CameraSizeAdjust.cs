/*
 * At Start, sizes this object's orthographic camera so its view stays inside a DesignWidth by
 * DesignHeight background, and sets the UI root CanvasScaler to match the same side.
 */
namespace Game.UI
{

   using UnityEngine;
   using UnityEngine.UI;

   /// <summary>
   /// 摄像机视口高度动态调整(匹配UGUI屏幕高度),让背景大图一直包含在视野内
   /// </summary>
   public class CameraSizeAdjust : MonoBehaviour
   {
      // 背景占摄像机视野的美术设计尺寸
      public int DesignWidth = 1920;
      public int DesignHeight = 1080;
      public int pixelsPerUnit = 100; // Sprite单位像素
      Camera bgCam;
      bool ppWidth;

      void Start()
      {
         // 调整摄像机视野
         AdapterScreen();
      }

      void AdapterScreen()
      {
         bgCam = transform.GetComponent<Camera>();
         var screenAspect = (float)Screen.height / (float)Screen.width;
         float designAspect = (float)DesignHeight / (float)DesignWidth;

         // 匹配宽还是匹配高
         ppWidth = screenAspect >= designAspect;

         // 设置背景图的Canvas匹配模式和ui设计保持一致
         UIManager.Instance.Root.GetComponent<CanvasScaler>().matchWidthOrHeight = (ppWidth ? 0 : 1);

         // The 1920x1080 design has aspect 0.5625. A 2340x1080 screen (aspect 0.46) takes the
         // other path: 19.2 * 0.5 * 0.46 = 4.43, which shows exactly the 19.2-unit design width.
         // Taller screens keep the full 10.8-unit height.
         if (ppWidth)
         { // 宽度充满
            // 1080 pixels at 100 per unit are 10.8 units high, so the size is 5.4.
            bgCam.orthographicSize = (((float)DesignHeight / pixelsPerUnit) * 0.5f);
            return;
         }
         // 高度充满
         bgCam.orthographicSize = (((float)DesignWidth / pixelsPerUnit) * 0.5f * screenAspect);
      }

   }

}
