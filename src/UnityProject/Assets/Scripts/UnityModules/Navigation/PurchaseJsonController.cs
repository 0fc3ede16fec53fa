using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// サーバーとやりとりするやつ。このインスタンスは課金後にServerJsonControllerのように、Getのようなことには使わないこと。
    /// </summary>
    public class PurchaseJsonController<Result> where Result : class
    {
        #region Constant

        /// <summary>
        /// 制限時間
        /// </summary>
        public const float DefaultTimeLimit = 30.0f;

        #endregion

        #region Fields

        #endregion

        #region Properties

        /// <summary>処理が完了したか(サーバーとの通信に成功したか失敗したかは保障しない)</summary>
        public bool IsComplete { get; private set; }

        /// <summary>現状</summary>
        public PurchaseJsonConnectionStatus CurrentStatus { get; private set; }

        #endregion

        #region Properties

        private static MonoBehaviour monoBehaviour;

        public WWW WWW { get; private set; }

        #endregion

        #region Public Method

        /// <summary>
        /// 通信開始
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="success">成功時のコールバック</param>
        /// <param name="failure">失敗時のコールバック</param>
        /// <param name="parameter">key,objectの順に入ってくること</param>
        public PurchaseJsonController(string url, Action<Result> success, Action failure, params object[] parameter)
        {
            this.Initialise(url, DefaultTimeLimit, success, failure, parameter);
        }

        /// <summary>
        /// 通信開始
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="timeLimit">制限時間　nullだとタイムアウトしない</param>
        /// <param name="success">成功時のコールバック</param>
        /// <param name="failure">失敗時のコールバック</param>
        /// <param name="parameter">key,objectの順に入ってくること</param>
        public PurchaseJsonController(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            this.Initialise(url, timeLimit, success, failure, parameter);
        }

        #endregion

        #region Private Method

        /// <summary>初期化</summary>
        private void Initialise(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("urlが設定されていません。");
                return;
            }

            this.StartCoroutine(this.ConnectThread(url, timeLimit, success, failure, parameter));
        }

        /// <summary>コネクトスレッド</summary>
        private System.Collections.IEnumerator ConnectThread(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            // パラメータをpostにして渡す
            WWWForm form = null;
            Dictionary<string, object> post = null;
            if (this.DictionaryToWWWForm(out form, out post, parameter))
            {
                this.WWW = new WWW(url, form);
            }
            else
            {
                throw new System.Exception();
            }

            try
            {
                // 開始
                var starttime = DateTime.Now;
                while (!this.WWW.isDone)
                {
                    // タイムリミットが過ぎたら抜ける
                    if (null != timeLimit && (DateTime.Now - starttime).TotalSeconds > timeLimit) { break; }

                    yield return 0;
                }

                // タイムアウトもしくは完了
                if (this.WWW == null || !this.WWW.isDone)
                {
                    // タイムアウト時処理
                    this.OnTimeOut(this.WWW, post, failure);
                }
                else
                {
                    // 完了処理
                    this.OnWWWIsDone(this.WWW, post, success, failure);
                }
            }
            finally
            {
                // 終了
                this.IsComplete = true;
            }
        }

        /// <summary>接続完了</summary>
        private void OnWWWIsDone(WWW www, Dictionary<string, object> post, Action<Result> success, Action failure)
        {
            bool isError = false;

            try
            {
                // Jsonじゃなかったら抜ける
                if (!this.IsJson(www))
                {
                    isError = true;
                    this.CurrentStatus = PurchaseJsonConnectionStatus.JsonLack;
                    if (failure != null) { failure(); }
                    return;
                }

                // NotEmptyじゃなかったら抜ける
                if (!string.IsNullOrEmpty(www.error))
                {
                    isError = true;

                    this.CurrentStatus = PurchaseJsonConnectionStatus.WWWError;
                    if (failure != null) { failure(); }
                    return;
                }

                // Jsonデータに変換
                Result jo = this.GetJsonObject(www.text);
                if (jo == null)
                {
                    isError = true;

                    this.CurrentStatus = PurchaseJsonConnectionStatus.Failure;
                    if (failure != null) { failure(); }
                }
                else
                {
                    // Checkは用途でstatus使っちゃってたりしてるっぽいので分岐する
                    var jo2 = jo as PurchaseCommonJo;
                    if (jo2 == null || !jo2.status)
                    {
                        isError = true;

                        this.CurrentStatus = PurchaseJsonConnectionStatus.Failure;
                        if (failure != null) { failure(); }
                        return;
                    }
                    else
                    {
                        this.CurrentStatus = PurchaseJsonConnectionStatus.Success;
                        if (success != null) { success(jo); }
                        return;
                    }
                }
            }
            finally
            {
                string text = "PurchaseJsonController : " +
                        this.CurrentStatus + "\n" +
                        this.Log(www, post);

                if (isError) { Debug.LogError(text); } else { Debug.Log(text); }
            }
        }

        /// <summary>接続失敗(制限時間経過)</summary>
        private void OnTimeOut(WWW www, Dictionary<string, object> post, Action failure)
        {
            this.CurrentStatus = PurchaseJsonConnectionStatus.TimeOut;

            Debug.Log(
                "PurchaseJsonController : TimeOut" + "\n" +
                this.Log(www, post));

            if (failure != null) { failure(); }
        }

        /// <summary>コルーチンの開始</summary>
        private void StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (PurchaseJsonController<Result>.monoBehaviour == null)
            {
                GameObject go = new GameObject("Json Thread");
                GameObject.DontDestroyOnLoad(go);
                PurchaseJsonController<Result>.monoBehaviour = go.AddComponent<PurchaseJsonThread>();
            }
            PurchaseJsonController<Result>.monoBehaviour.StartCoroutine(routine);
        }

        /// <summary>Dictionaryを変換してWWWFormに情報追加</summary>
        private bool DictionaryToWWWForm(out WWWForm form, out Dictionary<string, object> post, params object[] paramater)
        {
            form = null;
            post = null;

            if (paramater == null || paramater.Length <= 0)
            {
                Debug.LogError("formが設定されていません。");
                return false;
            }
            else if (paramater.Length % 2 == 0)
            {
                int i = 0;
                form = new WWWForm();
                for (; i < paramater.Length - 1; i += 2)
                {
                    // パラメータは基本的に文字列なので常にToStringで字列化し、格納する
                    if (paramater[i + 1] != null)
                    {
                        // 配列ならそのまま格納する
                        if (paramater[i + 1] is Array)
                        {
                            this.SetFromArray(ref form, paramater[i].ToString(), ((Array)paramater[i + 1]));
                        }
                        else
                        {
                            form.AddField(paramater[i].ToString(), paramater[i + 1].ToString());
                        }
                    }
                }
                return true;
            }
            else
            {
                Debug.LogError("Postするkeyとobjectの数が一致していません");
                return false;
            }
        }

        /// <summary>配列から送信するときのform作成</summary>
        private void SetFromArray(ref WWWForm form, string fieldName, Array array)
        {
            if (array == null) { return; }

            foreach (var item in array)
            {
                // null
                if (item == null)
                {
                    form.AddField(fieldName, string.Empty);
                }
                // 配列はもう一度判定処理
                else
                {
                    if (item is Array)
                    {
                        this.SetFromArray(ref form, fieldName, item as Array);
                    }
                    else
                    {
                        form.AddField(fieldName, item.ToString());
                    }
                }
            }
        }

        /// <summary>Jsonかを判定して返す</summary>
        private bool IsJson(WWW www)
        {
            if (www == null ||
                !string.IsNullOrEmpty(www.error))
            {
                return false;
            }

            string text = www.text;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            else if (text[0] != '{' || text[text.Length - 1] != '}')
            {
                return false;
            }

            return true;
        }

        /// <summary>Jsonテキストを受け取りJsonObjectに変換して返す</summary>
        private Result GetJsonObject(string wwwText)
        {
            object obj = null;
            try
            {
                obj = JsonUtility.FromJson<Result>(wwwText);
            }
            catch
            {
                this.CurrentStatus = PurchaseJsonConnectionStatus.JsonDeserializationFailure;
                Debug.LogError("Jsonのデシリアライズに失敗 : \n" + wwwText);
                return null;
            }

            if (obj is Result)
            {
                return (Result)obj;
            }
            else
            {
                Debug.LogError("Jsonオブジェクトのキャストに失敗 : " + typeof(Result).Name);
                return null;
            }
        }

        /// <summary>Logに表示する文章を作成して返す</summary>
        private string Log(WWW www, Dictionary<string, object> post)
        {
            // PostしたURLとPost内容を表示
            string text =
                "Url : " + www.url;
            if (post != null)
            {
                foreach (string key in post.Keys)
                {
                    text += "" +
                        "\n" + "Post (" + key + ", " + post[key] + ")";
                }
            }
            // 結果を表示
            if (string.IsNullOrEmpty(www.error))
            {
                text += "\n" + "text : " + www.text;
            }
            else
            {
                text += "\n" + "erorr : " + www.error;
            }

            return text;
        }

        #endregion
    }
}
