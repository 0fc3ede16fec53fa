/*
 * Keeps the player's BGM and SE switches, loaded from PlayerPrefs in Awake, where a missing key
 * reads 0 and so false, and saved back on each update. Awake also publishes the static instance.
 * Start shows the current user icon in the dialog, and UpdateUserIcon asks the server to change
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersonalManager : MonoBehaviour {
    public bool bgm;
    public bool se;
    public bool notification;

	public static PersonalManager instance;
    public PersonalDialog personalDialog;

    public int personalUnitIconId { get { return CityDataManager.User.iconNum; } }

    #region bgmとseの設定
    void Awake() {

        instance = this;

        bgm = PlayerPrefs.GetInt("BGM") == 0 ? false : true;
        se = PlayerPrefs.GetInt("SE") == 0 ? false : true;
    }

	void Start()
    {
        personalDialog.UnitIconUpdate(personalUnitIconId);
    }

    //ユニットアイコン更新
    public void UpdateUserIcon(int newNum, System.Action<TblUserDtoMirror> success, System.Action failure)
    {
        // success is called without a null check, so callers must pass one, while failure may be
        // null.
        Service.Execute<TblUserDtoMirror>(ServiceAuthor.Abe, Abe.UpdateUserIcon, new int?[] { newNum }, null, null,
            (r) =>
            {
                success(r);
            }, () =>
            {
                Debug.Log("Failure");
                if (failure != null) failure();
            });
    }
    #endregion

    public void BGMUpdate(bool set)
    {
        bgm = set;
        PlayerPrefs.SetInt("BGM", set ? 1 : 0);
    }

    public void SEUpdate(bool set)
    {
        se = set;
        PlayerPrefs.SetInt("SE", set ? 1 : 0);
    }

    public void NotificationUpdate(bool set)
    {
        JALNEDOR.Notification.NotificationFlag = set;
    }

}
