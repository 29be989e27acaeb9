/*
 * Reads and writes line-based level files and maps level IDs to an index and a difficulty.
 * SaveScene gathers the edited scene into one JSON line of item types, one line of SceneData, then
 * one line per item, and rewrites a config listing the level files. On load, GetLevelData parses
 * that layout, InitItems instantiates the items and inactive intro cameras, and SetCameraAndItems
 * applies the stored data to those children by position, so it must run after InitItems and the
 * child order must match the file. IDs are the index plus 10000 times the difficulty value.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

public static class LevelHelper
{
    /// <summary>
    /// 获得当前地图下面关卡数
    /// </summary>
    public static List<List<int>> GetLevelCounts()
    {
        // Creates the level folder when it is missing, so a fresh project gets an empty listing.
        DirectoryInfo di = new DirectoryInfo(Defines.levelScenePath);
        if (!di.Exists)
        {
            Directory.CreateDirectory(Defines.levelScenePath);
        }

        var allFiles = di.GetFiles();

        var allMapData = new List<List<int>>();

        // Slot 0 holds a single running total of level files; slots 1 to 3 collect IDs by ranges
        // of 10000.
        allMapData.Add(new List<int>() {0});
        allMapData.Add(new List<int>());
        allMapData.Add(new List<int>());
        allMapData.Add(new List<int>());


        foreach (var file in allFiles)
        {
            // Names containing Config are skipped, which leaves out the config file written by
            // SaveScene.
            if (file.Extension == ".txt" && !file.Name.Contains("Config"))
            {
                allMapData[0][0]++;
                string str = file.Name.Replace(".txt", string.Empty);
                str = str.Replace("Level", string.Empty);
                // Example: Level10003.txt becomes 10003 and goes to slot 2; int.Parse throws if
                // what remains is not a number.
                var levelID = int.Parse(str);
                // IDs of exactly 10000 or 20000 match no slot but still count in the total.
                if (levelID < 10000)
                {
                    allMapData[1].Add(levelID);
                }
                else if (levelID < 20000 && levelID > 10000)
                {
                    allMapData[2].Add(levelID);
                }
                else if (levelID < 30000 && levelID > 20000)
                {
                    allMapData[3].Add(levelID);
                }
            }
        }

        return allMapData;
    }

    /// <summary>
    /// 保存场景数据
    /// </summary>
    public static void SaveScene(int index = -1)
    {
        //保存小球和障碍 类型信息到List
        Transform itemsRoot = GameObject.Find("Items").transform;
        // One type per child of Items, in child order; every child needs an ItemTypeOnGameObj.
        List<ItemsTpye> itemsTypes = new List<ItemsTpye>();
        for (int i = 0; i < itemsRoot.childCount; ++i)
        {
            GameObject item = itemsRoot.GetChild(i).gameObject;
            ItemsTpye type = item.GetComponent<ItemTypeOnGameObj>().itemTpye;
            itemsTypes.Add(type);
        }

        string itemsTypesJson = JsonMapper.ToJson(itemsTypes);


        #region 保存摄像机初始序列信息

        SceneData sceneData = new SceneData();


        var fsCamsRoot = GameObject.Find("FsCamsRoot").transform;
        // Each intro camera stores its position, orthographic size and timing, in child order.
        for (int i = 0; i < fsCamsRoot.childCount; ++i)
        {
            FirstShowCamData data = new FirstShowCamData();

            var firstShowCamTr = fsCamsRoot.GetChild(i);
            data.firstShowCamWorldPos = new Vec3(firstShowCamTr.position);
            data.firstShowCamSize = firstShowCamTr.GetComponent<Camera>().orthographicSize;

            data.moveTime = firstShowCamTr.GetComponent<FirstShowCamTime>().moveTime;
            data.stayTime = firstShowCamTr.GetComponent<FirstShowCamTime>().stayTime;

            sceneData.fsCamDatas.Add(data);
        }

        #endregion

        #region 保存mapcamera信息

        var mapCam = Camera.main;
        sceneData.itemsTpye = ItemsTpye.None;
        // Stores the main camera's transform, whose localPos SetCameraAndItems later applies as
        // its world position.
        sceneData.baseInfo = new Trasnform_PSRData(mapCam.transform);
        var win = mapCam.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DCameraWindow>();
        // The ProCamera2D camera window rectangle is stored as four floats.
        sceneData.x = win.CameraWindowRect.x;
        sceneData.y = win.CameraWindowRect.y;
        sceneData.w = win.CameraWindowRect.width;
        sceneData.h = win.CameraWindowRect.height;

        sceneData.size = mapCam.orthographicSize;

        var curLevelUI = GameObject.Find("CurLevelUI").GetComponent<LevelEditIndexDes>();

        // The shot allowance and star thresholds come from the CurLevelUI editor object.
        sceneData.steps = curLevelUI.steps;
        sceneData.oneStar = curLevelUI.oneStar;
        sceneData.twoStar = curLevelUI.twoStar;
        sceneData.threeStar = curLevelUI.threeStar;

        #endregion

        string sceneDataJson = JsonMapper.ToJson(sceneData);


        StringBuilder dataToWrite = new StringBuilder();
        dataToWrite.AppendLine(itemsTypesJson);
        dataToWrite.AppendLine(sceneDataJson);

        //每个item参数信息
        for (int i = 0; i < itemsRoot.childCount; ++i)
        {
            // Item lines follow in the same child order as the type list, which lets GetLevelData
            // pair line i + 2 with type i.
            GameObject item = itemsRoot.GetChild(i).gameObject;
            string itemDataJson = JsonMapper.ToJson(ItemsDataMgr.GetItemData(item));
            dataToWrite.AppendLine(itemDataJson);
        }


        var levelCounts = GetLevelCounts();
        if (index == -1)
        {
            // Without an index the level is saved under the file count plus one; 7 level files
            // give 8, which is used as the level ID in the file name.
            index = levelCounts[0][0] + 1;
        }
        
        string path = GetLevelPath(index);

        // Overwrites any file already saved under that ID.
        File.WriteAllText(path, dataToWrite.ToString());


        Debug.Log("save level : " + index);


        // Rewritten after the level file is written, so the listing includes the new level.
        var levelConfigPath = Defines.levelScenePath + Defines.levelConfigName + Defines.fileSuffix;

        using (StreamWriter sr = new StreamWriter(levelConfigPath, false))
        {
            sr.Write(JsonMapper.ToJson(GetLevelCounts()));
        }

        Debug.Log("total lv counts : " + levelCounts);
    }

    /// <summary>
    /// 读取场景数据，传入场景名称
    /// </summary>
    /// <param name="levelName"></param>
    public static void ReadScene(string levelName)
    {
        LevelData levelData = GetLevelData(levelName);

        // Instantiates first so SetCameraAndItems finds the children it configures.
        InitItems(levelData);
        SetCameraAndItems(levelData);
    }

    /// <summary>
    /// 获得关卡数据（不实例化Items）
    /// </summary>
    /// <param name="levelName"></param>
    /// <returns></returns>
    public static LevelData GetLevelData(string levelName)
    {
        // Reads the level as a TextAsset from Resources.
        string text = Resources.Load<TextAsset>(Defines.resourcesLevelsPath + levelName).text;

        string[] lines = text.Split('\n');
        List<ItemsTpye> itemsTypes = JsonMapper.ToObject<List<ItemsTpye>>(lines[0]);

        SceneData sceneData = JsonMapper.ToObject<SceneData>(lines[1]);
        var items = new List<ItemsData>();
        for (int i = 0; i < itemsTypes.Count; ++i)
        {
            // ItemsTable maps each type to its data class, so each line deserializes into the
            // matching subclass.
            ItemsData item = JsonMapper.ToObject(lines[i + 2], ItemsTable.table[itemsTypes[i]].dataType) as ItemsData;
            items.Add(item);
        }

        LevelData levelData = new LevelData();
        levelData.itemsTypes = itemsTypes;
        levelData.itemsDatas = items;
        levelData.sceneData = sceneData;

        return levelData;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="levelData"></param>
    public static void InitItems(LevelData levelData, Transform parent = null, Transform firstShowCamRoot = null)
    {
        var items = levelData.itemsDatas;

        for (int i = 0; i < items.Count; ++i)
        {
            // The item's position in the list is passed as its index.
            ItemsDataMgr.InitItem(items[i], parent, i);
        }

        if (firstShowCamRoot == null)
            firstShowCamRoot = GameObject.Find("FsCamsRoot").transform;

        var sceneData = levelData.sceneData;
        // One inactive camera per stored intro entry; SetCameraAndItems positions them later.
        for (int i = 0; i < sceneData.fsCamDatas.Count; ++i)
        {
            GameObject levelCam = MonoBehaviour.Instantiate(Resources.Load<GameObject>(Defines.firstShowCamPath),
                firstShowCamRoot,
                false);
            levelCam.SetActive(false);
        }
    }

    /// <summary>
    /// 赋值场景
    /// </summary>
    /// <param name="levelData"></param>
    public static void SetCameraAndItems(LevelData levelData, Transform itemsRoot = null,
        Transform firstShowCamRoot = null,
        Camera mainCam = null)
    {
        var items = levelData.itemsDatas;
        // Finds Items by name when no root is given.
        if (itemsRoot == null)
            itemsRoot = GameObject.Find("Items").transform;
        // Pairs child i with item data i, so the children must be in file order and no more
        // numerous than the stored items.
        for (int i = 0; i < itemsRoot.childCount; ++i)
        {
            var itemTr = itemsRoot.GetChild(i);
            items[i].SetGameObjectWithItemsData(itemTr.gameObject);
        }

        #region 设置摄像机

        var sceneData = levelData.sceneData;

        if (firstShowCamRoot == null)
            firstShowCamRoot = GameObject.Find("FsCamsRoot").transform;
        if (mainCam == null)
            mainCam = Camera.main;


        for (int i = 0; i < firstShowCamRoot.childCount; ++i)
        {
            var transform = firstShowCamRoot.GetChild(i);
            var cam = transform.GetComponent<Camera>();
            // Children index into fsCamDatas, matching the one-per-entry creation in InitItems.
            cam.transform.position = Vec3.ToVector3(sceneData.fsCamDatas[i].firstShowCamWorldPos);
            cam.orthographicSize = sceneData.fsCamDatas[i].firstShowCamSize;
            // Earlier cameras get higher depth; with three entries the depths are 3, 2 and 1.
            cam.depth = sceneData.fsCamDatas.Count - i; //按序列排放深度

            var camTime = transform.GetComponent<FirstShowCamTime>();
            camTime.moveTime = sceneData.fsCamDatas[i].moveTime;
            camTime.stayTime = sceneData.fsCamDatas[i].stayTime;
        }

        var mapCamWin = mainCam.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DCameraWindow>();
        mapCamWin.CameraWindowRect = new Rect(sceneData.x, sceneData.y, sceneData.w, sceneData.h);
        mainCam.orthographicSize = sceneData.size;
        // The stored local position is applied as the world position.
        mainCam.transform.position = Vec3.ToVector3(sceneData.baseInfo.localPos);
        //不显示
        mainCam.gameObject.SetActive(false);

        #endregion
    }


    public static string GetLevelName(int level)
    {
        // GetLevelData loads by this name, the prefix followed by the ID.
        return Defines.levelPreName + level.ToString();
    }

    public static string GetLevelPath(string levelName)
    {
        return Defines.levelScenePath + levelName + Defines.fileSuffix;
    }


    public static string GetLevelPath(int levelID)
    {
        return Defines.levelScenePath + Defines.levelPreName + levelID.ToString() + Defines.fileSuffix;
    }


    /// <summary>
    /// 获取当前关卡序号
    /// </summary>
    /// <param name="levelID"></param>
    /// <returns></returns>
    public static int GetLevelIndex(int levelID)
    {
        // Example: 10005 gives index 5; an index must stay under 10000 to survive the round trip.
        return levelID % 10000;
    }


    /// <summary>
    /// 获取当前关卡ID（可用于存储）
    /// </summary>
    /// <param name="index"></param>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    public static int GetLevelID(int index, GameDifficulty difficulty)
    {
        // Inverse of GetLevelIndex and GetDifficulty: index 5 at difficulty value 2 gives 20005.
        return index + 10000 * (int) difficulty;
    }

    public static GameDifficulty GetDifficulty(int levelID)
    {
        // Integer division drops the index: 20005 / 10000 is 2.
        return (GameDifficulty) (levelID / 10000);
    }
}
