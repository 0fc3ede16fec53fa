/*
 * Shows a maintenance or version-up notice whenever a server response carries a flag record. Awake
 * registers the static ServiceResultSuccess hook with Service and sets the instance's
 * UpdateMstFlag as the static listener. Setting MstFlag then forwards the record to that listener,
 * which picks the matching content panel, fills it and opens the dialog. ClickYES then quits the
 * app or opens the update URL. The separate canvas is shown only between Open and CloseComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MstFlagDialog : DialogScale
{
    // プロパティ
    static MstFlagDto _mstFlag;
    /// <summary>
    /// Setting this pushes the record to the registered listener. Reading it returns the latest
    /// record even when no listener exists.
    /// </summary>
    public static MstFlagDto MstFlag { 
        get { return _mstFlag; }
        private set {
            _mstFlag = value;
            if (_updateMstFlag == null)  { return; }
            _updateMstFlag(_mstFlag);
        }
    }

    // メンバ変数
	[SerializeField]
	private Canvas _canvas;
	
	[SerializeField]
	private List<MaintenaceContent> _maintenaceContentList = new List<MaintenaceContent>();

    MstFlagDto _mstFlagDto;

    // デリゲート、イベント
    static Action<MstFlagDto> _updateMstFlag;

    // 列挙型
    enum MstFlagCategory
    {
        Maintenance = 0,
        VersionUp = 1,
    }

    /// <summary>
    /// Responses without extension data or without a flag leave the current MstFlag unchanged.
    /// </summary>
    public static void ServiceResultSuccess(CommonJoExtentions commonJoExtentions)
    {
        if (commonJoExtentions == null) {
            return;
        }

        if (commonJoExtentions.mstFlagDto != null) {
            MstFlag = commonJoExtentions.mstFlagDto;
        }
    }

	void Awake()
    {
        Service.RegisterResultSuccess(ServiceResultSuccess);
        SetUpdateMstFlag(UpdateMstFlag);

        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(false);
        }
	}

	public override void Open() 
    { 
        base.Open();

        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(true);
        }
    }

    protected override void CloseComplete()
    {
        base.CloseComplete();
        
        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(false);
        }
    }

    public void UpdateMstFlag(MstFlagDto mstFlagDto)
    {
        if (mstFlagDto == null || this._maintenaceContentList == null) { return; }

        this._mstFlagDto = mstFlagDto;

        // The category value picks the case here and is also the index of the content panel, so
        // the list order must follow the enum: 0 maintenance, 1 version up.
        MstFlagCategory category = (MstFlagCategory)this._mstFlagDto.category;
        switch (category) {
        case MstFlagCategory.VersionUp:
            // A version-up notice is dropped unless the server version is newer than
            // Application.version. For example, server 1.3 against app 1.2.9 shows it, but 1.2.9
            // against 1.2.9 does not.
            if (this.CompareVersion(this._mstFlagDto.version, Application.version) <= 0) { return; }
            break;

        default:
            break;
        }

        // A category with no matching panel is ignored, and the dialog does not open.
        if (this._maintenaceContentList.Count <= this._mstFlagDto.category || this._maintenaceContentList[this._mstFlagDto.category] == null) { return; }

        for (int i = 0, j = this._maintenaceContentList.Count; i < j; ++i) {
            if (this._maintenaceContentList[i] == null) { continue; }
            this._maintenaceContentList[i].gameObject.SetActive(i == this._mstFlagDto.category);
        }

        this._maintenaceContentList[this._mstFlagDto.category].SetInfo(mstFlagDto);
        

        this.Open();
    }

    public void ClickYES()
    {
        if (this._mstFlagDto == null) { return; }

        MstFlagCategory category = (MstFlagCategory)this._mstFlagDto.category;
        
		switch (category) {
		case MstFlagCategory.Maintenance:
            Application.Quit();
            break;

        case MstFlagCategory.VersionUp:
            // Checked again so the link opens only while the app is still older than the server
            // version.
            if (this.CompareVersion(this._mstFlagDto.version, Application.version) <= 0) { return; }
            Application.OpenURL(this._mstFlagDto.url);
            break;
        }
    }

    public static void SetUpdateMstFlag(Action<MstFlagDto> update)
    {
        // Removing before adding keeps one subscription per delegate, so registering the same
        // method again does not make it fire twice.
        _updateMstFlag -= update;
        _updateMstFlag += update;
    }

    private int CompareVersion(string @base, string compare) {
        try {

            // 大小比較用
            bool baseIsNull = string.IsNullOrEmpty(@base);
            bool compIsNull = string.IsNullOrEmpty(compare);

            // An empty or null string counts as older than any non-empty one.
            if (baseIsNull && !compIsNull) {
                return -1;
            }

            if (!baseIsNull && compIsNull) {
                return +1;
            }

            if (baseIsNull && compIsNull) {
                return 0;
            }

            string[] baseStrAry = @base.Split('.');
            string[] compareStrAry = compare.Split('.');

            // 配列の長さを見る
            int baseLength = baseStrAry.Length;
            int compareLength = compareStrAry.Length;

            int loopCount = (baseLength <= compareLength) ? baseLength : compareLength;


            for (int i = 0; i < loopCount; i++) {
                int baseVersion = int.Parse(baseStrAry[i]);
                int compareVersion = int.Parse(compareStrAry[i]);

                if (baseVersion > compareVersion) {
                    return +1;
                } else if (baseVersion < compareVersion) {
                    return -1;
                }
            }

            if (baseLength > compareLength) {
                return +1;
            }

            if (baseLength < compareLength) {
                return -1;
            }


            return 0;
        } catch {
            // Any non-numeric part such as 1.2a makes int.Parse throw, which gives -1 and so
            // suppresses version-up prompts.
            return -1;
        }
    }

}
