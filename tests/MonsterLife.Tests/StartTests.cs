using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MonsterLife.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void StartingMainManagerLoadsTheTitleScene()
		{
			Engine.Start();

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300));
			Assert.Equal(Scene.Title, MainManager.LastScene);
			Assert.Equal("MainManager", Object.FindObjectOfType<MainManager>().name);
		}

		[Fact]
		public void LoadingASceneUnloadsTheOthersButTheFirst()
		{
			Engine.Start();
			Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300);

			MainManager.LoadScene(null, Scene.City);

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded, 300));
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.True(SceneManager.GetSceneAt(0).buildIndex == 0);
			Assert.Equal(2, SceneManager.sceneCount);
		}
	}
}
