// The Title scene (the title screen: TitleManager with its start view, language choice, loading bar, status text and
// version; the maintenance / version-up notice MstFlagDialog) and the AssetLoadCanvas prefab (the download dialog
// the summon and survival screens open while monster bundles load).
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		static partial void AddTitle()
		{
			Engine.AddPrefab("Prefabs/Dialog/AssetLoadCanvas", BuildAssetLoadCanvas);
			SceneContent(Scene.Title, BuildTitle);
		}

		private static void BuildTitle()
		{
			GameObject canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();

			GameObject go = new GameObject("TitleManager");
			go.transform.SetParent(canvas.transform, false);
			TitleManager title = go.AddComponent<TitleManager>();
			Wire(title, 1);
			Set(title, "_nextScene", Scene.City);
			GameObject startView = Get<GameObject>(title, "_startView");
			startView.AddComponent<Image>();
			startView.AddComponent<Button>().onClick.AddListener(title.ClickButton);
			GameObject languageView = Get<GameObject>(title, "_languageView");
			languageView.SetActive(false);
			AddButton(languageView, "Japanese").onClick.AddListener(() => title.ClickLanguage((int)Language.Japanese));
			AddButton(languageView, "English").onClick.AddListener(() => title.ClickLanguage((int)Language.English));

			Create<MstFlagDialog>(canvas.transform, MstFlagLayout);
		}

		private static void BuildAssetLoadCanvas(GameObject go)
		{
			go.AddComponent<Canvas>();
			AssetLoadCanvas canvas = go.AddComponent<AssetLoadCanvas>();
			GameObject assetLoad = TitleNode(go, "AssetLoad");
			GameObject load = TitleNode(assetLoad, "LoadDialog");
			TitleNode(load, "Slider").AddComponent<Slider>();
			GameObject content = TitleNode(load, "Object");
			TitleNode(content, "Progress").AddComponent<Text>();
			TitleNode(content, "Text").AddComponent<Text>();
			GameObject failure = TitleNode(assetLoad, "FailureDialog");
			AddButton(failure, "Retry").onClick.AddListener(canvas.Retry);
			AddButton(failure, "Reboot").onClick.AddListener(canvas.Reboot);
		}

		private static GameObject TitleNode(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
