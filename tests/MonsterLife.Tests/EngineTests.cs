using System.Linq;
using MonsterLife.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>A user's keys reach the game's Update handlers (a tap: CityTests.ATapOnAWorkingFarmSelectsIt); the clips' animation events play.</summary>
	public class EngineTests : GameTest
	{
		private static BuildingUI bu => Object.FindObjectOfType<BuildingUI>();

		/// <summary>
		/// This is the first building of that type the creator loads, and First throws if there is
		/// none.
		/// </summary>
		private static BuildingBase Building(BuildingType type) { return Object.FindObjectOfType<BuildingCreator>().LoadBuildingFromType(type).First(); }

		[Fact]
		public void TheBackKeyOpensTheQuitDialog()
		{
			EnterCity();
			QuitDialog quit = InCity<QuitDialog>();

			// The key is held for exactly one frame and then released, so later frames never see
			// Escape still down.
			Input.SetKey(KeyCode.Escape, true);
			Engine.Frame();
			Input.SetKey(KeyCode.Escape, false);

			Assert.True(GameHost.Get<uTools.uTweenScale>(quit, "dialog").gameObject.activeSelf);
			Tap(GameHost.Get<uTools.uTweenScale>(quit, "dialog"), "Quit");
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void TheTutorialSummonsRevealPlaysToItsEndAndTheTutorialGoesOn()
		{
			// A new user at the tutorial's step that points at the summon building; its first summon is the tutorial's own.
			EnterCity(u => u["tblUser"]["tutorialProgress"] = 7);
			Assert.Equal(27, TutorialManagerBase.tutorialIdx);
			Building(BuildingType.Summon).TouchBuilding();
			Tap(bu, "Action");
			SummonDialog std = GameHost.Get<SummonDialog>(bu, "std");
			Assert.True(Engine.RunUntil(() => std.gameObject.activeSelf, 300));
			Call("DoTutorialSummon", () => Tap(std, "gold1Button"));
			Assert.Equal(8, (int)User["tblUser"]["tutorialProgress"]);
			GameObject[] stages = GameHost.Get<GameObject[]>(GameHost.Get<SummonAnimation>(std, "sa"), "animationObjects");

			// The opening's clip ends (FinishAnimation1), the draws come out one by one, a tap on a unit shown goes on.
			Assert.True(Engine.RunUntil(() =>
			{
				// Any unit shown is tapped on the frame it appears. The wait ends only once the
				// tutorial index reaches 28, for at most 600 frames.
				if (stages[2].activeSelf) stages[2].GetComponent<Button>().onClick.Invoke();
				return TutorialManagerBase.tutorialIdx == 28;
			}, 600));
			Assert.False(stages[0].activeSelf);
			Assert.True(GameHost.Get<TutorialParts[]>(InCity<TutorialManagerCity1>(), "tps")[11].gameObject.activeSelf);
		}
	}
}
