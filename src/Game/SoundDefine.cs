/*
 * Names the sound clips the game uses, with the game_ prefix marking in-game effects and the ui_
 * prefix marking interface sounds. soundsPaths holds folder prefix strings, at present a single
 * one ending in a slash.
 */
namespace Game
{

    public class SoundDefine
    {
        /// <summary>
        /// A static array rather than a const, so more folder prefixes can be listed.
        /// </summary>
        public static string[] soundsPaths = { "Sounds/" };
        /// <summary>
        /// Const strings are copied into each calling assembly at compile time, so changing a value
        /// means rebuilding its callers.
        /// </summary>
        public const string game_Shoot = "发射";
        public const string game_Shoot1 = "球发射1";
        public const string game_Shoot2 = "球发射2";
        public const string game_BlackHole = "黑洞";
        public const string game_SpeedUpArea = "加速带声音";
        public const string ui_LevelFinish = "结算界面";
        public const string ui_ProgressSingle = "进度条单个音节";
        public const string ui_ProgressWhole = "进度条完整";
        public const string game_PlankBroken = "木板被打碎";
        public const string ui_ChangeDifficulty = "切换难度按钮";
        public const string ui_Cancle = "取消";
        public const string ui_Confirm = "确认";
        public const string game_IronBall = "铁球";
        public const string game_Drag = "拖拽";
        public const string ui_Star = "星";
        public const string game_Boomb = "炸弹";
        public const string game_BricksHit = "砖块被打中";
        public const string game_BricksOnGround = "砖块掉到地上";
        public const string game_BrickInBlackHole = "砖块掉进黑洞的声音";
    }
}
