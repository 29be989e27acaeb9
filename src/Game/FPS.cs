/*
 * Measures the frame rate from real time and draws it on screen. Update takes the real time since
 * the previous frame and passes it to UpdateFPS, which adds up frames and time until timeInterval
 * is reached. It then stores frames divided by that time and restarts both counts. OnGUI draws the
 * last stored value near the top right, with one decimal place.
 */
using Unity.Profiling;
using UnityEngine;

namespace Game
{
    public class FPS : MonoBehaviour
    {
        /// <summary>
        /// Seconds of frame time to collect before each new reading; shorter intervals update
        /// sooner but jump more.
        /// </summary>
        public float timeInterval = 0.5f; 
        private float m_FpsTimer;
        private int m_FramesCount;
        private float m_Fps;
        
        GUIStyle m_GuiStyle = new GUIStyle();
        private float m_RealDeltaTime;
        private float m_LastRealTimeSinceStartup;

        void Start ()
        {
            // Starts the clock here, so the first Update measures from Start and not from zero.
            m_LastRealTimeSinceStartup = Time.realtimeSinceStartup;
        }
        void Update()
        {
            // Real time ignores Time.timeScale, so pausing or slowing the game does not change the
            // reading.
            m_RealDeltaTime = Time.realtimeSinceStartup - m_LastRealTimeSinceStartup;
            m_LastRealTimeSinceStartup = Time.realtimeSinceStartup;
            
            UpdateFPS(m_RealDeltaTime);
        }

        private void UpdateFPS(float deltaTime)
        {
            m_FramesCount++;
            m_FpsTimer += deltaTime;        
            if (m_FpsTimer >= timeInterval)
            {
                // Frames over the time measured, which can pass the interval. Max guards a zero
                // time. For example, 30 frames in 0.5 seconds gives 60.
                m_Fps = m_FramesCount / Mathf.Max(0.001f, m_FpsTimer);
                m_FpsTimer = 0;
                m_FramesCount = 0;
            }  
        }
        void OnGUI()
        {
            m_GuiStyle.normal.background = null;    
            m_GuiStyle.normal.textColor = Color.white;
            m_GuiStyle.fontSize = 40;
            GUI.Label(new Rect(Screen.width - 200, 0, 100, 50), "FPS: " + m_Fps.ToString("f1"), m_GuiStyle);
        }
    }
}
