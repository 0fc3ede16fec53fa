/*
 * Marks a free summon as due 3 days after the user's last gacha time, by server time. Until then
 * Update sends the remaining seconds to the summon dialog each frame, and checks again once the
 * time passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckSummonBonus : MonoBehaviour
{
	[SerializeField]
	private SummonDialog sd;

	private System.DateTime freeDatetime;

	private bool isBonus;

	void Start()
	{
		Check();
	}

	void Update()
	{
		if( !isBonus )
		{
			System.DateTime nowDt = Service.ServerTime;
			if( freeDatetime <= nowDt )
			{
				Check();
			}
			else
			{
				System.TimeSpan ts = freeDatetime - nowDt;
				sd.SetBonusTime( (float)ts.TotalSeconds );
			}
		}
	}

	/// <summary>
	/// 確認
	/// </summary>
	public void Check()
	{
		freeDatetime = CityDataManager.User.gachaDatetime.AddDays( 3 );	// 3日おきなのでAddDays()3
		isBonus = ( freeDatetime <= Service.ServerTime );
		sd.SetBonus( isBonus );
		UINotice.SetNotice( UINoticeType.Summon, isBonus );
	}
}
