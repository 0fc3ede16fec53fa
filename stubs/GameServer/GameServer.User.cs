// Game server stand-in: the user's products (register, login, load the user, the user level table).
using System;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		private void RegisterUserProducts()
		{
			products["RegisterUser"] = RegisterUser;
			products["LoginUser"] = LoadUser;
			products["LoadTblUser"] = LoadUser;
			products["LoadMstUserList"] = request => new JObject { ["mstUserDtoList"] = Master("mstUser").DeepClone() };
		}

		/// <summary>Makes a new user from the data file's starting rows; answers the user with its new generateId.</summary>
		private JObject RegisterUser(Request request)
		{
			string generateId = Guid.NewGuid().ToString("N");
			JObject user = (JObject)newUser.DeepClone();
			JObject tblUser = (JObject)user["tblUser"];
			tblUser["publicId"] = (100000000 + users.Count + 1).ToString();
			if (request.String(1) != null) tblUser["language"] = request.String(1);
			DateTime now = Now();
			foreach (JProperty p in tblUser.Properties())
			{
				// Recovery clocks start now; a "last bought / continued / bonus summon" time is long past, so nothing is used up
				// yet (the tutorial's summons take the bonus summon that is due: SummonDialog, CheckSummonBonus).
				if (p.Name.EndsWith("Datetime")) p.Value = p.Name.Contains("Buy") || p.Name.Contains("Continue") || p.Name == "gachaDatetime" ? new DateTime(2000, 1, 1) : now;
			}
			users[generateId] = user;
			request.User = user;
			JObject mirror = (JObject)tblUser.DeepClone();
			mirror["generateId"] = generateId;
			return mirror;
		}

		/// <summary>
		/// The tutorial's saved progress (tblUser.tutorialProgress, which the client reads but never sends). The products
		/// the tutorial's steps lead to move it on when the user stands at the steps before: product, from, to (from &lt;=
		/// progress &lt; to gives to). TutorialManagerCity1 resumes from 1 after the first quest (its step 7), 2 with the
		/// farm at work (11), 4 when the work is done (16), 5 once collected (18), 6 after the achievement (23), 7 after
		/// the shards were combined (27, the ruins), 8 after the tutorial summon (30, to the second quest); TutorialManagerQuest
		/// runs below 10; TutorialManagerCity2 runs at 10 (the bonus summon at the ruins); from 11 the city opens its dialogs.
		/// </summary>
		private static readonly (string product, int from, int to)[] tutorialSteps =
		{
			("QuestEnd", 0, 1),
			("StartMultiBuildingMenu", 1, 2),
			("StartBuildingMenu", 1, 2),
			("SkipBuildingMenu", 2, 4),
			("FinishBuildingMenu", 2, 5),
			("GetAchieve", 5, 6),
			("SynthesisUnit", 6, 7),
			("DoTutorialSummon", 7, 8),
			("QuestEnd", 8, 10),
			("DoSummon", 10, 11),
		};

		/// <summary>Moves the user's tutorial on after a product that succeeded (see tutorialSteps); the answer carries it.</summary>
		private static void TutorialStep(JObject user, string product, JObject result)
		{
			if (user == null || !(bool)result["status"]) return;
			JObject tblUser = (JObject)user["tblUser"];
			int progress = (int?)tblUser["tutorialProgress"] ?? 0;
			foreach ((string product, int from, int to) step in tutorialSteps)
			{
				if (step.product != product || progress < step.from || progress >= step.to) continue;
				tblUser["tutorialProgress"] = step.to;
				if (result["tblUserDto"] is JObject answered) answered["tutorialProgress"] = step.to;
				if (result["tutorialProgress"] != null) result["tutorialProgress"] = step.to;
				return;
			}
		}

		/// <summary>Answers the user's row (TblUserDtoMirror) for the generateId sent; an unknown id is refused.</summary>
		private JObject LoadUser(Request request)
		{
			JObject mirror = (JObject)UserOf(request)["tblUser"].DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}
	}
}
