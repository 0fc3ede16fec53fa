/*
 * Shows how many life purchases remain today and the jewel price of the next one, then buys life
 * through the server. SetInfo refreshes the counts and opens the dialog. ClickOKButton either
 * sends the purchase or, when jewels are short, opens the shop and reruns SetInfo once the shop
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LifeBuyDialog : DialogScale
{
    [SerializeField] Text leftLimit;
    [SerializeField] Text needJewel;

    int jewelNum;

    [SerializeField] GameObject reset;
    [SerializeField] GameObject warning;
    [SerializeField] ShopDialog sd;

    //Dialog.
    public override void Open()
    {
        //チュートリアル時何もしない.
        if (TutorialManagerBase.isTutorial)
        {
            return;
        }
        base.Open();
    }

    //情報反映.
    public void SetInfo()
    {
        //日付が切り替わっていたら.
        DateTime t1 = CityDataManager.User.lifeBuyDatetime;
        DateTime t2 = Service.ServerTime;
        // Any difference in calendar date between the last purchase and server time zeroes the
        // count locally, so the daily limit starts again.
        if (t1.Day != t2.Day || t1.Month != t2.Month || t1.Year != t2.Year)
        {
            CityDataManager.User.lifeBuyCount = 0;
        }
        //条件等を表示.
        int nowCount = CityDataManager.User.lifeBuyCount;
        int DPALL = Define.JEWEL_PER_ADD_LIFE.Length;
        // The length of the price table is the daily limit. With 3 prices and 3 buys today, the
        // warning replaces the purchase controls.
        if (DPALL - nowCount <= 0)
        {
            reset.SetActive(false);
            warning.SetActive(true);
        }
        else
        {
            reset.SetActive(true);
            warning.SetActive(false);
            leftLimit.text = (DPALL - nowCount).ToString();
            int num = nowCount;
            if (num > DPALL - 1)
            {
                num = DPALL - 1;
            }
            // The price follows the count. The second purchase of the day (count 1) costs
            // JEWEL_PER_ADD_LIFE[1].
            jewelNum = Define.JEWEL_PER_ADD_LIFE[num];
            needJewel.text = jewelNum.ToString();
        }

        //Open.
        Open();
    }

    //OKボタン.
    public void ClickOKButton()
    {
        //もし全部使い切っていたら.
        if (jewelNum > CityDataManager.User.jewel)
        {
            // The close action removes itself after refreshing, so later closes of the shop do not
            // rerun SetInfo.
            sd.SetCloseAction(() =>
            {
                SetInfo();
                sd.RemoveCloseAction();
            });
            sd.Open();
            return;
        }

        //実行.
        Service.Execute<TblUserDtoMirror>(
            ServiceAuthor.Cytevel,//サーバー識別ID.
            Cytevel.BuyLife,//要求ID.
            null,//Int型リクエストパラメータ.
            null,//string型リクエストパラメータ.
            null,//double型リクエストパラメータ.
            true,//リトライフラグ(リトライする場合はTRUEを指定).
            r =>//成功時コールバック.
            {
                //生命力補充.
                Close();
            },
            () =>//失敗時コールバック.
            {
                Debug.LogError("失敗");
                return;
            }
        );
    }
}
