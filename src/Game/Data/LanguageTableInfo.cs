/*
 * One row of the language table, filled from JSON by DataMgr.
 */
using UnityEngine;
namespace Game.Data
{
    //Language
	public class LanguageTableInfo
    {
		public int id;
		public string english;
		public string chinese;
	}
}
