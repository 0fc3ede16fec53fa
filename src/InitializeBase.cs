/*
 * Runs a scene's startup work as a chain of coroutine tasks, one step per frame. A subclass
 * supplies the tasks through the indexer, and the indexer must return null after the last one.
 * StartTask starts the first task, and Update then advances it. When a task ends, Update reports
 * progress, fetches the next task and starts it, and after the last task it calls FinishTask.
 * ToTask wraps a server call as such a task, and the task completes once the success callback has
 * fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class InitializeBase : MonoBehaviour
{
  /// <summary>
  /// Index of the next task to fetch. It is incremented on each fetch, so it is always one past the
  /// task that is running.
  /// </summary>
  private int _currentIndex;
  [SerializeField]
  protected Text text;
  private IEnumerator _coroutine;
  /// <summary>
  /// Returns the task factory at position i. A null result means every task has run.
  /// </summary>
  protected abstract Func<Text, IEnumerator> this[int i]{get;}
  public abstract int MaxIndex{get;}
  protected static InitializeBase Instance{get; private set;}
  public virtual int CurrentIndex{get{return this._currentIndex;}}

  protected virtual void StartTask()
  {
    // Exposes the running initializer through the static Instance property.
    InitializeBase.Instance = this;

    try
    {
      this._coroutine = null;
      // Starts task 0 and leaves _currentIndex at 1. Failure throws, so an exception from the
      // factory ends up rethrown as a new Exception.
      this._coroutine = this[this._currentIndex++](this.text);
    }
    catch
    {
      this._coroutine = null;
      Debug.LogError("InitializeBase.StartTask()");
      InitializeBase.Failure();
    }
  }

  protected virtual void Update()
  {
    // Behaviour が破棄されたらストップ
    if(this is UnityEngine.Object && this == null)return;
    if(this._coroutine == null)return;

    // コルーチンの処理
    bool moveNext;

    try
    {
      moveNext = this._coroutine.MoveNext();

      // Runs after MoveNext, so this fixed message replaces any text the step wrote during that
      // frame.
      if (CityDataManager.Language == Language.English)
      {
        text.text = "While moving in the island";
      }
      else
      {
        text.text = "島に移動中";
      }
      // update()処理
      if(moveNext)return;
    }
    catch {
      Debug.LogError("InitializeBase.Update() _coroutine.MoveNext()");
      this._coroutine = null;
      InitializeBase.Failure();
    }

    // 処理が終わったか
    if(this._coroutine == null)return;

    // Trace with two tasks: after task 0 ends this reports (1, MaxIndex) and fetches index 1.
    // After task 1 ends it reports (2, MaxIndex), and index 2 must return null to reach
    // FinishTask.
    this.OnInitializeProgress(this._currentIndex, this.MaxIndex);

    Func<Text, IEnumerator> task = this[this._currentIndex++];

    // タスクが全て消化されていたら終了
    if(task == null)
    {
      this._coroutine = null;
      this.FinishTask();
      return;
    }

    // 次の処理
    try
    {
      this._coroutine = task(this.text);
    }
    catch
    {
      Debug.LogError("InitializeBase.Update() : _task[0](text)");
      this._coroutine = null;
      InitializeBase.Failure();
    }
  }


  // シーンの初期処理のフロー一つ終わるごとに呼び出されるメソッド
  protected virtual void OnInitializeProgress(int current, int max){}

  // シーンの初期処理が最後まで終わったら呼び出されるメソッド
  protected virtual void FinishTask(){}

  // Task実行時に例外（通信エラー等）が発生したら呼び出す
  protected static void Failure(){throw new Exception();}

  // 通信したいときはこっちで
  protected Func<Text, IEnumerator> ToTask<Result>(ServiceAuthor serviceAuthor, Enum product, int?[] intParams, string[] stringParams, double?[] doubleParams, Action<Result> success, Action failure, Action<Text> update) where Result : CommonJoExtentions
  {
    // Returns Execute bound to a new ServiceTransfer instance, which holds the call arguments
    // until the task is started.
    return new ServiceTransfer<Result>(serviceAuthor, product, intParams, stringParams, doubleParams, success, failure, update).Execute;
  }

  /// <summary>
  /// Turns the callback-based Service.Execute into a coroutine that ends once the call succeeds.
  /// </summary>
  protected class ServiceTransfer<Result> where Result : CommonJoExtentions
  {
    private ServiceAuthor serviceAuthor;
    private Enum product;
    private int?[] intParams;
    private string[] stringParams;
    private double?[] doubleParams;
    private Action<Result> success;
    private Action failure;
    private Action<Text> update;
    private IEnumerator execute;
    private Text text;

    public ServiceTransfer(ServiceAuthor serviceAuthor, Enum product, int?[] intParams, string[] stringParams, double?[] doubleParams, Action<Result> success, Action failure, Action<Text> update)
    {
      this.serviceAuthor = serviceAuthor;
      this.product = product;
      this.intParams   = intParams;
      this.intParams   = intParams;
      this.stringParams = stringParams;
      this.doubleParams = doubleParams;
      this.success = success;
      this.failure = failure;
      this.update  = update;
    }

    /// <summary>
    /// This is an iterator, so Service.Execute is not called when the task is created. It is called
    /// on the first MoveNext, which happens in Update.
    /// </summary>
    public IEnumerator Execute(Text text)
    {
      bool successFlag = false;

      Action<Result> s = result =>
      {
        successFlag = true;
        if(this.success != null)
        {
          this.success(result);
        }
      };

      // The failure path only forwards to the failure callback. It does not set successFlag, so
      // the loop below keeps yielding.
      Action f = () =>
      {
        if(this.failure != null)
        {
          this.failure();
        }
      };

      Service.Execute<Result>(serviceAuthor, product, intParams, stringParams, doubleParams, s, f);

      while(true)
      {
        // Runs once before the first check, so update fires at least once even if success arrived
        // synchronously.
        if(this.update != null)
        {
          this.update(text);
        }

        if(successFlag)
        {
          break;
        }
        else
        {
          yield return null;
        }
      }
    }
  }
}
