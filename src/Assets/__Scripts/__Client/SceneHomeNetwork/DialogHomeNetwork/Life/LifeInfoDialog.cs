/*
 * Shows the time left until the next life recovery and until life is full, recomputing both every
 * frame from server time and the user's last life update. TimeLimitOpen and Open share one
 * coroutine handle, so opening again cancels any pending auto-close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class LifeInfoDialog : MonoBehaviour
{
    const float timeLimit = 3.0f;
    DateTime lastConnectTime;

    public DateTime lifeUpdateDatetime;

    [SerializeField] Text nextLifeTimeText;
    [SerializeField] Text maxLifeTimeText;
    [SerializeField] Text lifeTimeText;

    [SerializeField] CityFrontUIUser cityFrontUIUser;

    Coroutine coroutine = null;

    public void TimeLimitOpen()
    {
        // Unity reports a destroyed component as equal to null, so a call after destruction does
        // nothing.
        if (this == null)
        {
            return;
        }
        gameObject.SetActive(true);

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        // Restarting means a second call at 2s into a 3s wait pushes the close to 5s.
        coroutine = StartCoroutine(WaitClose());
    }

    IEnumerator WaitClose()
    {
        yield return new WaitForSeconds(timeLimit);
        Close();
        yield break;
    }

    void Update()
    {
        //生命力復旧時間の更新.
        DateTime nowTime = Service.ServerTime;
        lifeUpdateDatetime = CityDataManager.User.lifeUpdateDatetime;
        TimeSpan tm = nowTime - lifeUpdateDatetime;
        double recoveryTime = tm.TotalSeconds;
        if (recoveryTime > Define.LIFE_RECOVERY_TIME)
        {
            // Modulo keeps only the seconds into the current cycle: with a 300s period and 700s
            // elapsed, 100 remains and the next life comes in 200s.
            recoveryTime %= Define.LIFE_RECOVERY_TIME;
        }

        //次回回復時間の算出.
        TimeSpan span = cityFrontUIUser.UserDto.CurrentMstUserDto.life > CityDataManager.User.life ? TimeSpan.FromSeconds(Define.LIFE_RECOVERY_TIME).Subtract(TimeSpan.FromSeconds(recoveryTime)) : TimeSpan.FromSeconds(0);

        //最大まで回復するまでの時間を算出.
        int sec = cityFrontUIUser.UserDto.CurrentMstUserDto.life > CityDataManager.User.life ? (cityFrontUIUser.UserDto.CurrentMstUserDto.life - CityDataManager.User.life - 1) * Define.LIFE_RECOVERY_TIME : 0;
        // Each missing life beyond the next adds one full period: max 5 and life 2 gives span plus
        // two periods.
        TimeSpan maxSpan = span.Add(TimeSpan.FromSeconds(sec));

        if (nextLifeTimeText)
        {
            if (CityDataManager.Language == Language.English)
            {
                // The HH format wraps at 24 hours, so longer spans lose whole days.
                nextLifeTimeText.text = "Next recovery time\n" + new DateTime(0).Add(span).ToString("HH:mm:ss");
            }
            else
            {
                nextLifeTimeText.text = "次回回復時間\n" + new DateTime(0).Add(span).ToString("HH:mm:ss");
            }
        }

        if (maxLifeTimeText)
        {
            maxLifeTimeText.text = "全回復時間　" + new DateTime(0).Add(maxSpan).ToString("HH:mm:ss");
        }
        if (lifeTimeText)
        {
            lifeTimeText.text = "回復時間　" + Define.LIFE_RECOVERY_TIME + "秒";
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Stopping the timer keeps the dialog open until Close is called.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
