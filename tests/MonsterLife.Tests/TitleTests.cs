using System;
using System.Linq;
using JALNEDOR;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>The title screen: register or log in, the initial download, the asset bundles, then the city; the maintenance notice.</summary>
	public class TitleTests : GameTest
	{
		/// <summary>Starts the game and waits for the title screen's Start.</summary>
		private static TitleManager StartTitle()
		{
			Engine.Start();
			// The static Inatance must be the TitleManager found in the scene, not just any loaded
			// one.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<TitleManager>() != null
				&& TitleManager.Inatance == UnityEngine.Object.FindObjectOfType<TitleManager>(), 300));
			return TitleManager.Inatance;
		}

		/// <summary>A new user's taps: start, then the language.</summary>
		private static void NewUser(TitleManager title, Language language)
		{
			Tap(GameHost.Get<GameObject>(title, "_startView").GetComponent<Button>());
			Assert.True(GameHost.Get<GameObject>(title, "_languageView").activeSelf);
			// Language buttons are named after the Language values.
			Tap(GameHost.Get<GameObject>(title, "_languageView").transform.Find(language.ToString()).GetComponent<Button>());
		}

		[Fact]
		public void ANewUserRegistersWithTheChosenLanguageAndLogsIn()
		{
			NewUser(StartTitle(), Language.English);

			Assert.True(Engine.RunUntil(() => CityDataManager.User != null && Server.Calls.Contains("Evvibex/LoadTblUser"), 300));
			string id = UserStatus.GenerateId;
			Assert.NotEmpty(id);
			// Only the first three calls are compared. Later downloads are not checked here.
			Assert.Equal(new[] { "Evvibex/RegisterUser", "Evvibex/LoginUser", "Evvibex/LoadTblUser" }, Server.Calls.Take(3));
			Assert.Equal("en", (string)Server.UserTables(id)["tblUser"]["language"]);
			Assert.Equal(Language.English, CityDataManager.Language);
			Assert.Equal("support@monsterlife.example", ContactManager.MailAddress);
		}

		[Fact]
		public void AReturningUserLogsInWithItsStoredId()
		{
			NewUser(StartTitle(), Language.Japanese);
			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded, 1500));
			string id = UserStatus.GenerateId;

			// The app starts again on the same device.
			Engine.Run(2f);
			// Reset and Setup restart the game on the same device, keeping the stored id. Calls is
			// cleared so Take(2) sees only this start.
			Engine.Reset();
			GameHost.Setup();
			Server.Calls.Clear();
			TitleManager title = StartTitle();
			Tap(GameHost.Get<GameObject>(title, "_startView").GetComponent<Button>());

			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Evvibex/LoadTblUser"), 300));
			// A stored id skips the language choice and RegisterUser.
			Assert.False(GameHost.Get<GameObject>(title, "_languageView").activeSelf);
			Assert.Equal(new[] { "Evvibex/LoginUser", "Evvibex/LoadTblUser" }, Server.Calls.Take(2));
			Assert.Equal(id, UserStatus.GenerateId);
			Assert.Equal(Language.Japanese, CityDataManager.Language);
		}

		[Fact]
		public void TheInitialDownloadFillsEveryTableThenTheBundlesLoadAndTheCityOpens()
		{
			// A fresh start: no table is loaded yet.
			foreach (System.Reflection.FieldInfo table in typeof(CityDataManager).GetFields().Where(f => f.IsStatic && typeof(CommonJoExtentions).IsAssignableFrom(f.FieldType)))
			{
				// Every static table field on CityDataManager is cleared. mstUserDtoList is
				// cleared separately below.
				table.SetValue(null, null);
			}
			CityDataManager.mstUserDtoList = null;
			NewUser(StartTitle(), Language.Japanese);

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded, 1500));
			JObject user = Server.UserTables(UserStatus.GenerateId);
			Assert.Equal((int)user["tblUser"]["coin"], CityDataManager.User.coin);
			Assert.Equal(30, CityDataManager.mstUserDtoList.Count);
			Assert.Equal(user["tblUnit"].Count(), CityDataManager.userUnit.list.Count);
			Assert.Equal(user["tblItem"].Count(), CityDataManager.tblItem.list.Count);
			Assert.Contains(CityDataManager.tblBuilding.list, b => CityDataManager.LoadMstBuildingFromId(b.buildingId).type == (int)BuildingType.House);
			Assert.NotNull(CityDataManager.hstLesson.list);
			Assert.NotNull(CityDataManager.tblQuest.list);
			foreach (object master in new object[]
			{
				CityDataManager.mstBuilding.list, CityDataManager.mstBuildingMenu.list, CityDataManager.mstWood.list, CityDataManager.mstUnit.list,
				CityDataManager.mstLesson.list, CityDataManager.mstLessonData.list, CityDataManager.mstLessonClass.list, CityDataManager.mstArms.list,
				CityDataManager.mstItem.list, CityDataManager.mstAbility.list, CityDataManager.mstRewardWeight.list, CityDataManager.mstRewardWeightPickUp.list,
				CityDataManager.mstQuest.list, CityDataManager.mstRewardPercent.list, CityDataManager.mstSkill.list, CityDataManager.mstSkillEffect.list,
				CityDataManager.mstUnitBase.list, CityDataManager.mstBed.list, CityDataManager.mstQuestData.list, CityDataManager.mstQuestEnemy.list,
				CityDataManager.mstEnemy.list, CityDataManager.mstElement.list, CityDataManager.mstElementData.list, CityDataManager.mstArea.list,
			})
			{
				Assert.NotEmpty((System.Collections.IEnumerable)master);
			}
			// The title's bundles and one per unit the new user holds came from the asset host; art is found through them.
			Assert.Equal(11 + CityDataManager.userUnit.list.Count, Assets.Calls.Count);
			Assert.Contains("monster" + CityDataManager.userUnit.list[0].unitId, Assets.Calls);
			Assert.NotNull(Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_1"));
		}

		[Fact]
		public void AFailedDownloadTaskStopsAtTheFailureDialogAndGoesOnAfterRetry()
		{
			Server.Failing.Add("LoadMstItem");
			NewUser(StartTitle(), Language.Japanese);

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 600));
			// After a further second the last call is still LoadMstItem. The download does not go
			// past the failed task.
			Engine.Run(1f);
			Assert.Equal("Belravel/LoadMstItem", Server.Calls.Last());
			Assert.False(SceneManager.GetSceneByName("City").isLoaded);

			Server.Failing.Clear();
			Tap(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>(), "Retry");

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded, 1500));
			Assert.NotEmpty(CityDataManager.mstItem.list);
		}

		[Fact]
		public void AMaintenanceNoticeIsShownAndItsButtonQuits()
		{
			Server.SetMstFlag(new JObject { ["category"] = 0, ["title"] = "Maintenance", ["message"] = "Back at 15:00.", ["button"] = "OK" });
			NewUser(StartTitle(), Language.Japanese);

			MstFlagDialog dialog = UnityEngine.Object.FindObjectOfType<MstFlagDialog>();
			Canvas canvas = GameHost.Get<Canvas>(dialog, "_canvas");
			Assert.True(Engine.RunUntil(() => canvas.gameObject.activeSelf, 300));
			MaintenaceContent maintenance = canvas.GetComponentsInChildren<MaintenaceContent>().Single();
			Assert.Equal("Maintenance", maintenance.name);
			Assert.Equal("Back at 15:00.", GameHost.Get<Text>(maintenance, "_message").text);

			maintenance.GetComponentInChildren<Button>().onClick.Invoke();

			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void AVersionUpNoticeOpensTheStoreOnlyForANewerVersion()
		{
			JObject flag = new JObject { ["category"] = 1, ["version"] = Application.version, ["title"] = "New version", ["button"] = "Store", ["url"] = "https://store.example/monsterlife" };
			Server.SetMstFlag(flag);
			TitleManager title = StartTitle();
			NewUser(title, Language.Japanese);
			Canvas canvas = GameHost.Get<Canvas>(UnityEngine.Object.FindObjectOfType<MstFlagDialog>(), "_canvas");
			// The notice stays hidden when the flag's version equals the app's own.
			Assert.True(Engine.RunUntil(() => Server.Calls.Count >= 3, 300));
			Assert.False(canvas.gameObject.activeSelf);

			// The flag is read again while the game runs, so a newer version shows the notice
			// without a restart.
			flag["version"] = "99.0.0";
			Server.SetMstFlag(flag);
			Assert.True(Engine.RunUntil(() => canvas.gameObject.activeSelf, 300));
			canvas.GetComponentsInChildren<MaintenaceContent>().Single(c => c.name == "VersionUp").GetComponentInChildren<Button>().onClick.Invoke();

			// The button opens the flag's URL once and does not quit.
			Assert.Equal(new[] { "https://store.example/monsterlife" }, Engine.OpenedUrls);
			Assert.False(Engine.QuitRequested);
		}
	}
}
