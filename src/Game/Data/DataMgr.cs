/*
 * Loads the multi-language text table from a JSON resource at initialisation and returns the text
 * for an id in the selected language.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Game.Data
{
	//管理数据结构的获取
	public class DataMgr : Singleton<DataMgr>
	{
        public const string path_Word = "StreamFile/Word";
        public const string path_LevelInfo = "StreamFile/LevelInfo";

        public enum LanguageType
        {
			ENGLISH,
			CHINESE
        }
		public bool isPlayingGame = false;
		public LanguageType languageType = LanguageType.ENGLISH;
		Dictionary<int, LanguageTableInfo> languages = new Dictionary<int, LanguageTableInfo>();


        protected override void OnInit()
		{
			base.OnInit();
			InitMultiLanguage();
			ReadRecordData();
		}
		
		public void ReadRecordData()
		{
			
		}

		void InitMultiLanguage()
        {
			string languageJson = LoadJson(path_Word);
            // JsonMapper fills LanguageTableInfo by field name, so the file must be a JSON array.
            // Dictionary.Add throws if two rows share an id.
            LanguageTableInfo[] infos = JsonMapper.ToObject<LanguageTableInfo[]>(languageJson);
		
			foreach (var info in infos)
			{
				this.languages.Add(info.id, info);
			}
		}
		public string GetMultiLanguage(int id)
        {
            // An unknown id yields an empty string rather than an exception.
            if (Singleton<DataMgr>.Instance == null || !languages.ContainsKey(id))
            {
				return string.Empty;
            }
            if (languages == null)
            {
				InitMultiLanguage();
            }
            // Any languageType other than ENGLISH selects the chinese field.
            if (Singleton<DataMgr>.Instance.languageType == LanguageType.ENGLISH)
            {
				return languages[id].english;
            }
			return languages[id].chinese;			
		}


		static string LoadJson(string path)
        {
			// The text is copied out before the asset is unloaded. If the resource is missing,
			// Resources.Load returns null and reading text throws.
			TextAsset json = Resources.Load<TextAsset>(path);
            string data = json.text;
			Resources.UnloadAsset(json);
			return data;
            
		}



	}
}
