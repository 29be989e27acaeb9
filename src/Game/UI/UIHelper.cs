/*
 * Screen scaling helpers and shared UI lookups. ScreenAdaptUtil enlarges a length designed for a
 * 1920x1080 layout when the screen is relatively narrower or shorter than that aspect. UIHelper
 * loads each sprite atlas from Resources on first request and caches it in a static field, then
 * serves sprites from those atlases. It also parses numbers out of free text.
 */
using UnityEngine;
using System;



namespace Game.UI
{
    public static class ScreenAdaptUtil
    {
        /// <summary>
        /// Public and writable, so changing these changes every later LengthFromHeight and
        /// LengthFromWidth result.
        /// </summary>
        public static int width_designed = 1920;
        public static int height_designed = 1080;

        /// <summary>
        /// 根据设计高度得到需要的长度
        /// </summary>
        public static int LengthFromHeight(int length)
        {
            return Mathf.RoundToInt(LengthFromHeight((float)length));
        }
        /// <summary>
        /// 根据设计高度得到需要的长度
        /// </summary>
        public static float LengthFromHeight(float length)
        {
            float sw = (float)Screen.width / (float)Screen.height;
            float sd = (float)width_designed / (float)height_designed;
            // Only screens narrower than the design aspect are scaled. On 1440x1080 the ratio is
            // 1.333 against 1.778, so a length of 100 becomes 100 × 1.778 / 1.333 ≈ 133; on
            // 2560x1080 it stays 100.
            if (sw < sd)
            {
                return length * (sd / sw);
            }
            return length;
        }
        /// <summary>
        /// 根据设计宽度得到需要的长度
        /// </summary>
        public static int LengthFromWidth(int length)
        {
            return Mathf.RoundToInt(LengthFromWidth((float)length));
        }
        /// <summary>
        /// 根据设计宽度得到需要的长度
        /// </summary>
        public static float LengthFromWidth(float length)
        {
			float sw = (float)Screen.height / (float)Screen.width;
			float sd = (float)height_designed / (float)width_designed;
			// Same test on the inverse ratio: 2560x1080 gives 0.422 against 0.5625, so 100 becomes
			// about 133, while 1440x1080 returns 100 unchanged.
			if (sw < sd)//变矮了
            {
                return length * (sd / sw);
            }
            return length;
        }
    }

    /// <summary>
    /// Remark : 在此添加关于UI系统的共用方法
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Atlas type of ui
        /// </summary>
        public enum AtlasType
        {
            GameMainWindow = 0,
            Maps = 1,
            MansChoosed = 2,
            MansNormal = 3,
        }
        /// <summary>
        /// Language of ui
        /// </summary>
        public enum Language
        {
            English = 0,
            Chinese = 1,
        }
        //当前图集
        static UnityEngine.U2D.SpriteAtlas m_GameMainAtlas = null;
        public static UnityEngine.U2D.SpriteAtlas GameMainAtlas
        {
            get
            {
                // Loaded lazily; if the load returns null the field stays null, and the next
                // access tries again.
                if (m_GameMainAtlas == null)
                    SetUIAtlas(AtlasType.GameMainWindow);
                return m_GameMainAtlas;
            }
        }

        static UnityEngine.U2D.SpriteAtlas m_MapsAtlas = null;
        public static UnityEngine.U2D.SpriteAtlas MapsAtlas
        {
            get
            {
                if (m_MapsAtlas == null)
                    SetUIAtlas(AtlasType.Maps);
                return m_MapsAtlas;
            }
        }

        static UnityEngine.U2D.SpriteAtlas m_MansNormalAtlas = null;
        public static UnityEngine.U2D.SpriteAtlas MansNormalAtlas
        {
            get
            {
                if (m_MansNormalAtlas == null)
                    SetUIAtlas(AtlasType.MansNormal);
                return m_MansNormalAtlas;
            }
        }

        static UnityEngine.U2D.SpriteAtlas m_MansChoosedAtlas = null;
        public static UnityEngine.U2D.SpriteAtlas MansChoosedAtlas
        {
            get
            {
                if (m_MansChoosedAtlas == null)
                    SetUIAtlas(AtlasType.MansChoosed);
                return m_MansChoosedAtlas;
            }
        }

        static void SetUIAtlas(AtlasType atlasType)
        {
            // Each case fills only its own cache field, from a fixed path under a Resources
            // folder.
            switch (atlasType)
            {
                case AtlasType.GameMainWindow:
                    m_GameMainAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("UIPrefabs/Atlas/GameMainWindowAtlas");
                    break;
                case AtlasType.MansChoosed:
                    m_MansChoosedAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("UIPrefabs/Atlas/MansChoosed");
                    break;
                case AtlasType.MansNormal:
                    m_MansNormalAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("UIPrefabs/Atlas/MansNormal");
                    break;
                case AtlasType.Maps:
                    m_MapsAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("UIPrefabs/Atlas/Maps");
                    break;
            }
        }

        public static Sprite GetSprite(string spriteName, AtlasType tarAtlas = AtlasType.GameMainWindow)
        {
            switch (tarAtlas)
            {
                case AtlasType.GameMainWindow:
                    return GameMainAtlas.GetSprite(spriteName);
                case AtlasType.Maps:
                    return MapsAtlas.GetSprite(spriteName);
                case AtlasType.MansChoosed:
                    return MansChoosedAtlas.GetSprite(spriteName);
                case AtlasType.MansNormal:
                    return MansNormalAtlas.GetSprite(spriteName);
            }
            // Reached only for a value outside the four enum members, such as a cast integer.
            return null;
        }

        public static Sprite GetUnlockBG(string spriteName)
        {
            // Loads from the UIUnlockBG folder under Resources; a name that is not found gives
            // null.
            return Resources.Load<Sprite>("UIUnlockBG/"+spriteName);
         }

        public static  float GetFloat(string str)
        {
            float value=0f;

            if (string.IsNullOrEmpty(str))
            {
                return value;
            }

            // Every character except digits, '.' and signs is stripped, so "12.5kg" becomes "12.5"
            // and parses as 12.5, and "-3kg" parses as -3.
            str = System.Text.RegularExpressions.Regex.Replace(str, @"[^\d.+-]", "");

            // Accepts at most one leading sign, digits and at most one dot, so "1.2.3" and "5-3"
            // are rejected and the method returns 0.
            if (System.Text.RegularExpressions.Regex.IsMatch(str, @"^[+-]?\d*[.]?\d*$"))
            {

                // Invariant culture makes '.' the decimal separator on any device locale; when
                // parsing fails, as for "-" or ".", value is set to 0.
                float.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
                Debug.Log(value);

            }
            return value;
        }
    }
}
