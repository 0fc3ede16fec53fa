using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;

/// <summary>
/// サーバーへの1リクエスト。Service.Main + author/product にパラメータをフォームでPOSTし、
/// 返ってきたJsonをResultに変換して、statusがtrueなら成功、それ以外は失敗を呼ぶ。
/// ReloadServiceで同じリクエストを再送できるよう、何度でもStartできる。
/// </summary>
public class ServiceStack<Result> where Result : CommonJoExtentions
{
    private static MonoBehaviour thread;

    private ServiceAuthor serviceAuthor;
    private Enum product;
    private string generateId;
    private int?[] intParams;
    private string[] stringParams;
    private double?[] doubleParams;
    private Action<Result> success;
    private Action failure;

    public bool Progress { get; private set; }

    public ServiceStack(ServiceAuthor serviceAuthor, Enum product, string generateId, int?[] intParams, string[] stringParams, double?[] doubleParams, bool progress, Action<Result> success, Action failure)
    {
        this.serviceAuthor = serviceAuthor;
        this.product = product;
        this.generateId = generateId;
        this.intParams = intParams;
        this.stringParams = stringParams;
        this.doubleParams = doubleParams;
        this.Progress = progress;
        this.success = success;
        this.failure = failure;
    }

    public string Url
    {
        get
        {
            return Service.Main + serviceAuthor + "/" + product;
        }
    }

    public void Start(Action<Result> onSuccess, Action onFailure)
    {
        if (thread == null)
        {
            GameObject go = new GameObject("Service Thread");
            GameObject.DontDestroyOnLoad(go);
            thread = go.AddComponent<MainManagerThread>();
        }
        thread.StartCoroutine(Connect(onSuccess, onFailure));
    }

    private IEnumerator Connect(Action<Result> onSuccess, Action onFailure)
    {
        WWWForm form = new WWWForm();
        form.AddField("generateId", generateId ?? string.Empty);
        AddFields(form, "int", intParams);
        AddFields(form, "string", stringParams);
        AddFields(form, "double", doubleParams);

        WWW www = new WWW(Url, form);
        yield return www;

        Result result = null;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                result = JsonConvert.DeserializeObject<Result>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogError("Jsonのデシリアライズに失敗 : " + Url + "\n" + e.Message);
            }
        }
        else
        {
            Debug.LogError("通信エラー : " + Url + " : " + www.error);
        }

        if (result != null && result.status)
        {
            if (success != null) success(result);
            if (onSuccess != null) onSuccess(result);
        }
        else
        {
            if (result != null) Debug.LogError("サーバーエラー : " + Url + " : " + result.errorId + " " + result.errorText);
            if (failure != null) failure();
            if (onFailure != null) onFailure();
        }
    }

    // int01, int02 ... の名前でフォームに追加する（nullは送らない）
    private static void AddFields<T>(WWWForm form, string name, T[] values)
    {
        if (values == null) return;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i] == null) continue;
            form.AddField(name + (i + 1).ToString("00"), Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
