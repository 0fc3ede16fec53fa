/*
 * Queues scene-change requests and works through them one at a time in a coroutine started on the
 * enabled MainManager. Each LoadScene overload turns its input into SceneStack entries and appends
 * them to a shared static list. Only a call that finds the list empty starts LoadThread, which
 * keeps the current entry at index 0 until it finishes. For each entry it fades a full-screen
 * image to black, unloads loaded scenes other than build index 0, requested names and cache
 * scenes, then loads the requested names additively. It then reports progress to the entry's
 * handler, fades back in and calls OnComplete. Pause and quit both run the registered quit action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour
{
  [SerializeField]
  private Image _fadeImage;
  /// <summary>
  /// Static copies of the serialized fields let the static coroutine reach them; they are assigned
  /// in OnEnable.
  /// </summary>
  private static Image fadeImage;
  [SerializeField]
  private Text[] _fadeText;
  private static Text[] fadeText;

  /// <summary>
  /// Scenes named here are kept loaded but hidden instead of unloaded, and are shown again when a
  /// later request names them.
  /// </summary>
  public static readonly Scene[] CacheScene = new Scene[]
  {
  };

  /// <summary>
  /// Pending requests. Index 0 is the entry being processed and stays until it completes, so a
  /// non-empty list means LoadThread is running.
  /// </summary>
  private static List<SceneStack> _sceneStackList = new List<SceneStack>();
  public static Scene LastScene{get; private set;}
  public static MainManager Instance{get; private set;}
  public Action applicationQuitAction;

  private void OnEnable()
  {
    MainManager.Instance = this;

    Scene scene = Scene.Title;
    // StartCoroutine runs LoadThread synchronously up to its first yield, which comes before the
    // static fade fields below are set. On the first enable this Title load therefore finds
    // fadeImage null and skips the fade-in.
    MainManager.LoadScene(null, scene.ToString());

    fadeImage = this._fadeImage;
    fadeText  = this._fadeText;
  }

  public static void LoadScene(ISceneLoadEvent sceneLoadHandler, params Scene[] scenes)
  {
    List<string> s = new List<string>();
    for(int i = 0, iMax = scenes.Length; i < iMax; i++)
    {
      s.Add(scenes[i].ToString());
    }
    MainManager.LoadScene(new SceneStack[]{new SceneStack(sceneLoadHandler, s.ToArray())});
  }

  public static void LoadScene(ISceneLoadEvent sceneLoadHandler, params string[] scenes)
  {
    MainManager.LoadScene(new SceneStack[]{new SceneStack(sceneLoadHandler, scenes)});
  }

  public static void LoadScene(params SceneStack[] sceneStack)
  {
    if(MainManager.Instance == null || sceneStack == null || sceneStack.Length == 0)return;

    List<SceneStack> l = new List<SceneStack>(sceneStack);
    // Checked before AddRange: a running load drains the appended entries, so a new coroutine
    // starts only when the list was empty. E.g. with two calls in one frame, the first starts
    // LoadThread and the second only appends.
    bool idle = MainManager._sceneStackList.Count == 0;
    MainManager._sceneStackList.AddRange(l);

    if(idle)
    {
      MainManager.Instance.StartCoroutine(MainManager.LoadThread());
    }
  }

  private static IEnumerator LoadThread()
  {
    // 空っぽだったら抜ける
    if(MainManager._sceneStackList.Count == 0)yield break;

    while(true)
    {
      // スタック情報を読み取る
      SceneStack sceneStack = MainManager._sceneStackList[0];
      // Null entries are dropped without any fade.
      if(sceneStack == null || sceneStack.Scenes == null)
      {
        MainManager._sceneStackList.RemoveAt(0);
        continue;
      }

      int iMax = 0;

      // フェードイン
      List<AsyncOperation> asyncOperationList = new List<AsyncOperation>();

      // The fades advance by unscaled delta time, so they still progress while Time.timeScale is
      // 0.
      float fadeTime = 1f;
      if(MainManager.fadeImage != null)
      {
        MainManager.fadeImage.gameObject.SetActive(true);
        if(MainManager.fadeImage.transform.parent   != null){MainManager.fadeImage.transform.parent   .gameObject.SetActive(true);}

        float time = 0f;
        while(time < fadeTime)
        {
          MainManager.fadeImage.color = Color.Lerp(Color.clear, Color.black, time / fadeTime);
          foreach(Text t in fadeText)
          {
            t.color = Color.Lerp(Color.clear, Color.white, time / fadeTime);
          }
          time += Time.unscaledDeltaTime;
          yield return null;
        }
      }

      // 既に読み込んだシーンはアンロードする
			iMax = SceneManager.sceneCount;
      for(int i = iMax - 1; i >= 0; i--)
      {
        UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt(i);

        // MainManagerは飛ばす
        if(scene.buildIndex == 0)continue;

        // 使うか使わないか分別
        bool use = false;
        for(int j = 0, jMax = sceneStack.Scenes.Length; j < jMax; j++)
        {
          string name = sceneStack.Scenes[j];

          if(scene.name == name)
          {
            use = true;
            break;
          }
        }

        // 使うシーンはアンロードしない
        if(use)continue;

        // キャッシュの再利用部分なら一時非表示にして下準備
        for(int j = 0, jMax = MainManager.CacheScene.Length; j < jMax; j++)
        {
          string name = MainManager.CacheScene[j].ToString();

          if(scene.name == name)
          {
            UnityEngine.SceneManagement.Scene s = SceneManager.GetSceneByName(name);
            GameObject[] g = s.GetRootGameObjects();
            for(int k = 0, kMax = g.Length; k < kMax; k++)
            {
              g[k].SetActive(false);
            }

            use = true;
            break;
          }
        }

        // キャッシュするシーンはアンロードしない
        if(use)continue;

        // 不要ならアンロードする
        SceneManager.UnloadScene(scene.buildIndex);
      }

      // アンロードしたあとはまとめてリソースアンロード
      Resources.UnloadUnusedAssets();

      // ロードしていく
      iMax = sceneStack.Scenes.Length;
      // Ends as the last non-empty requested name, which becomes LastScene.
      string last = string.Empty;
      for(int i = 0; i < iMax; i++)
      {
        string scene = sceneStack.Scenes[i];

        // シーン名が入ってなければスキップ
        if(string.IsNullOrEmpty(scene))continue;

        last = scene;

        // すでにあるかどうか
        bool exist = false;
        for(int j = 0, jMax = MainManager.CacheScene.Length; j < jMax; j++)
        {
          string name = MainManager.CacheScene[j].ToString();

          if(scene == name)
          {
          　UnityEngine.SceneManagement.Scene s = SceneManager.GetSceneByName(name);
            // A cache scene that is not loaded yet keeps the scan going, leaves exist false and
            // falls through to an additive load.
            if(!s.isLoaded)continue;

            GameObject[] g = s.GetRootGameObjects();
            for(int k = 0, kMax = g.Length; k < kMax; k++)
            {
              g[k].SetActive(true);
            }

            exist = true;
            break;
          }
        }
        if(exist)continue;

        // 加算ロードなので現行シーンはアンロードされない
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        asyncOperationList.Add(asyncOperation);
      }

      // Enum.Parse throws if last is not a Scene member name, including the empty string left when
      // every requested name was empty.
      MainManager.LastScene = (Scene)System.Enum.Parse(typeof(Scene) , last);
        
      // ロードが終わるのを待ってお片付け
      iMax = asyncOperationList.Count;
      while(true)
      {
        int count = 0;
        // Progress is the average over all operations: two loads at 0.9 and 0.45 report 0.675.
        // When every scene came from the cache, the list is empty, count equals iMax at once, and
        // the loop exits before any division.
        float progress = 0f;
        for(int i = 0; i < iMax; i++)
        {
          AsyncOperation asyncOperation = asyncOperationList[i];
          progress += asyncOperation.progress;
          if(asyncOperation.isDone)
          {
            count++;
          }
        }

        if(count == iMax)
        {
          break;
        }

        if(sceneStack.SceneLoadHandler != null)
        {
          sceneStack.SceneLoadHandler.OnProgress(progress / iMax);
        }

        yield return null;
      }

      Resources.UnloadUnusedAssets();

      // すべてのシーンが統合される時間を与える
      for(int wait = 0, waitMax = 3; wait < waitMax; wait++)
      {
        yield return null;
      }

      // フェードアウト
      if(MainManager.fadeImage != null)
      {
        float time = 0f;
        while(time < fadeTime)
        {
          MainManager.fadeImage.color = Color.Lerp(Color.black, Color.clear, time / fadeTime);
          foreach(Text t in fadeText)
          {
            t.color = Color.Lerp(Color.white, Color.clear, time / fadeTime);
          }
          time += Time.unscaledDeltaTime;
          yield return null;
        }
        if(MainManager.fadeImage.transform.parent != null)MainManager.fadeImage.transform.parent.gameObject.SetActive(false);
        MainManager.fadeImage.gameObject.SetActive(false);
      }

      // ロード完了
      if(sceneStack.SceneLoadHandler != null)
      {
        // OnComplete runs after the fade-out, so the scene is already visible when the handler is
        // told.
        sceneStack.SceneLoadHandler.OnComplete();
      }

      // The entry leaves the list only now. A LoadScene call made during this load was appended
      // behind it and is handled by the next pass of the loop.
      MainManager._sceneStackList.RemoveAt(0);
      if(MainManager._sceneStackList.Count == 0)
      {
        break;
      }
      yield return null;
    }
  }

  public void SetApplicationQuitEvent(Action action)
  {
    // Removing before adding keeps a delegate from being registered twice: calling this twice with
    // the same method leaves one subscription.
    this.applicationQuitAction -= action;
    this.applicationQuitAction += action;
  }

  private void OnApplicationPause(bool pause)
  {
    // The quit action also runs on every pause, so it can run several times in a session, e.g. on
    // a pause and again on quit.
    if(pause)
    {
      if(this.applicationQuitAction != null)
      {
        this.applicationQuitAction();
      }
    }
  }

  private void OnApplicationQuit()
  {
    if(this.applicationQuitAction != null)
    {
      this.applicationQuitAction();
    }
  }
}

/// <summary>
/// Pairs an ordered list of scene names with an optional handler for progress and completion. A
/// null handler is allowed, and Scenes holds the very array passed in.
/// </summary>
public class SceneStack
{
  public SceneStack(ISceneLoadEvent sceneLoadHandler, params string[] scene)
  {
    this.SceneLoadHandler = sceneLoadHandler;
    this.Scenes = scene;
  }

  public ISceneLoadEvent SceneLoadHandler{get; private set;}
  public string[] Scenes{get; private set;}
}
