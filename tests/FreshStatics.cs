// Test helper: a player run starts with fresh script statics (Unity reloads the scripts), but here one
// process runs every test, so the game's statics that outlive Host.Reset are set back to their start
// values before each test: SDKManager's quit flag (its OnDestroy sets it when Reset destroys it),
// AdManager's ad state, the systems AppSystem keeps (LevelSystem's mode and index) and LevelScoreMgr
// (it reads the save and LevelConfig once).
using System.Reflection;

public static class FreshStatics
{
    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Reset()
    {
        typeof(SDKManager).GetField("_gameIsQuitting", Statics).SetValue(null, false);
        foreach (var f in typeof(AdManager).GetFields(Statics))
            if (f.Name != "CheckInterval") f.SetValue(null, null);
        ((System.Collections.IDictionary)typeof(AppSystem).GetField("baseUISystems", Statics).GetValue(null)).Clear();
        typeof(LevelScoreMgr).GetField("instance", Statics).SetValue(null, null);
    }
}
