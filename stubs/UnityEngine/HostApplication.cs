// Stand-in for the Unity player's application messages and GUI pass, as host calls: the app going to
// the background and coming back (OnApplicationFocus / OnApplicationPause to every running script),
// and one immediate-mode GUI pass (OnGUI) whose labels are handed back. No window, no focus, nothing
// drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>The app goes to the background (true) or comes back (false), as the player tells every running script.</summary>
        public static void ApplicationPause(bool paused)
        {
            var order = paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" };
            foreach (var message in order)
                foreach (var mb in Running()) mb.Call(message, message == "OnApplicationPause" ? paused : !paused);
        }

        /// <summary>Runs one GUI pass (OnGUI on every running script) and returns the texts of the labels it drew.</summary>
        public static List<string> DrawGUI()
        {
            GUI.drawn.Clear();
            foreach (var mb in Running()) if (mb.started) mb.Call("OnGUI");
            return GUI.drawn.ToList();
        }
    }
}
