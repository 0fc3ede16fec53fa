// Game server stand-in: the initial download (Initialize.GetTask): each LoadMst* product answers its master table
// from GameServerData.json, each LoadTbl* / LoadHst* product the user's own table, as the list wrapper the client
// reads ({"list": [rows]}). The maintenance / version-up notice (master "mstFlag") rides on every answer.
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		partial void RegisterMasterProducts()
		{
			foreach (string table in new[]
			{
				"mstBed", "mstItem", "mstQuest", "mstSkill", "mstSkillEffect", "mstAbility", "mstArea", "mstArms", "mstBuilding",
				"mstBuildingMenu", "mstElement", "mstElementData", "mstEnemy", "mstLesson", "mstLessonClass", "mstLessonData",
				"mstQuestData", "mstQuestEnemy", "mstRewardPercent", "mstRewardWeight", "mstRewardWeightPickUp", "mstUnit",
				"mstUnitBase", "mstWood",
			})
			{
				string name = table;
				products["Load" + char.ToUpperInvariant(name[0]) + name.Substring(1)] = request => new JObject { ["list"] = Master(name).DeepClone() };
			}
			foreach (string table in new[] { "tblItem", "tblBuilding", "tblQuest", "tblUnit", "hstLesson" })
			{
				string name = table;
				products["Load" + char.ToUpperInvariant(name[0]) + name.Substring(1)] = request => new JObject { ["list"] = UserOf(request)[name].DeepClone() };
			}
		}

		/// <summary>
		/// The notice every answer carries while a row stands in master "mstFlag" (category 0 maintenance, 1 version up;
		/// version, title, message, button, url), as MstFlagDto; null when there is none.
		/// </summary>
		private JToken MstFlag()
		{
			JArray flags = Master("mstFlag");
			return flags != null && flags.Count > 0 ? flags[0].DeepClone() : null;
		}

		/// <summary>Puts up (or, with null, takes down) the maintenance / version-up notice.</summary>
		public void SetMstFlag(JObject flag)
		{
			lock (this)
			{
				master["mstFlag"] = flag == null ? new JArray() : new JArray(flag);
			}
		}
	}
}
