using System.Linq;
using MonsterLife.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MonsterLife.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void EveryButtonOfTheCityCallsSomething()
		{
			EnterCity(u => u["tblUser"]["level"] = 20);
			// The game's own code wires these when their dialog opens or an item is picked (ExtraReadyDialog, ItemDialog).
			string[] wiredByTheGame = { "helpButton", "useButton", "goSummonButton" };

			// Passing true includes inactive buttons, so a button in a closed dialog is checked
			// too.
			Button[] silent = GameObject.Find("CityCanvas").GetComponentsInChildren<Button>(true)
				.Where(b => !wiredByTheGame.Contains(b.name) && !(GameHost.Get<System.Collections.IList>(b.onClick, "listeners")?.Count > 0)).ToArray();

			// Parent and name are joined so a failure names each silent button.
			Assert.Empty(silent.Select(b => b.transform.parent.name + "/" + b.name));
		}

		[Fact]
		public void NoButtonOfAClosedDialogIsShownInTheCityJustEntered()
		{
			EnterCity(u => u["tblUser"]["level"] = 20);

			// Only active buttons are checked. Any ancestor dialog of the four kinds that is not
			// open flags the button.
			string[] shown = GameObject.Find("CityCanvas").GetComponentsInChildren<Button>().SelectMany(b => Ancestors(b.transform)
				.SelectMany(t => t.GetComponents<DialogBase>()).Where(d => (d is DialogScale || d is DialogPosition || d is DialogSimple || d is DialogAlpha) && !GameHost.Get<bool>(d, "isOpen"))
				.Select(d => d.name + ": " + b.name)).ToArray();

			Assert.Empty(shown);
		}

		private static System.Collections.Generic.IEnumerable<Transform> Ancestors(Transform t)
		{
			// The sequence includes t itself.
			for (; t != null; t = t.parent) yield return t;
		}

		[Fact]
		public void StartingMainManagerLoadsTheTitleScene()
		{
			Engine.Start();

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300));
			Assert.Equal(Scene.Title, MainManager.LastScene);
			Assert.Equal("MainManager", Object.FindObjectOfType<MainManager>().name);
		}

		[Fact]
		public void SceneChangeButtonFadesOutLoadsItsSceneUnloadsTheOthersAndFadesIn()
		{
			EnterCity();
			Image fade = Object.FindObjectOfType<MainManager>().GetComponentInChildren<Image>(true);
			SceneChangeButton button = new GameObject("TitleButton").AddComponent<SceneChangeButton>();
			MonsterLife.Start.GameHost.Set(button, "scene", Scene.Title);

			button.OnClick();
			// Half a second in, the fade is partly opaque, with alpha strictly between 0 and 1.
			Engine.Run(0.5f);

			Assert.True(fade.gameObject.activeInHierarchy);
			Assert.True(fade.color.a > 0f && fade.color.a < 1f);
			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300));
			Assert.False(SceneManager.GetSceneByName("City").isLoaded);
			// The scene at build index 0 stays loaded beside Title, making two scenes in all.
			Assert.Equal(0, SceneManager.GetSceneAt(0).buildIndex);
			Assert.Equal(2, SceneManager.sceneCount);
			Assert.True(Engine.RunUntil(() => !fade.gameObject.activeInHierarchy, 300));
		}
	}
}
