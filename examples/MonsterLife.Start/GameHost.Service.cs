// The prefabs of the server-call path: the loading spinner and the failure dialog with its Retry and Reboot buttons.
using uTools;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		static partial void AddPrefabs()
		{
			Engine.AddPrefab("Prefabs/Dialog/LoadingServiceCanvas", go =>
			{
				go.AddComponent<Canvas>();
				go.AddComponent<LoadingServiceCanvas>();
				GameObject spinner = new GameObject("Loading");
				spinner.transform.SetParent(go.transform, false);
				spinner.AddComponent<Image>();
				spinner.AddComponent<uTweenAlpha>();
			});
			Engine.AddPrefab("Prefabs/Dialog/FailureServiceCanvas", go =>
			{
				go.AddComponent<Canvas>();
				FailureServiceCanvas canvas = go.AddComponent<FailureServiceCanvas>();
				AddButton(go, "Retry").onClick.AddListener(canvas.Retry);
				AddButton(go, "Reboot").onClick.AddListener(canvas.Reboot);
			});
		}

		private static Button AddButton(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.AddComponent<Image>();
			return go.AddComponent<Button>();
		}
	}
}
