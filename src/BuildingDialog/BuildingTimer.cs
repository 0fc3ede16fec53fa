using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 建物タイマークラス
/// </summary>
public class BuildingTimer : MonoBehaviour
{

	/// <summary>
	/// 対象のトランスフォーム
	/// </summary>
	[HideInInspector]
	public Transform target;

	/// <summary>
	/// カメラ情報
	/// </summary>
	[HideInInspector]
	public CityCamera cc;

	/// <summary>
	/// 座標
	/// </summary>
	private Vector3 screenPoint;

	/// <summary>
	/// タイマー
	/// </summary>
	[SerializeField]
	private Text timer;

	/// <summary>
	/// ゲージ
	/// </summary>
	[SerializeField]
	private Image gauge;

	/// <summary>
	/// Update後処理
	/// </summary>
	void LateUpdate()
	{
		// キャラの座標をスクリーン座標に変換し、2D座標を算出する
		screenPoint = Camera.main.WorldToScreenPoint( target.position );
		this.transform.position = new Vector3( screenPoint.x, screenPoint.y, 0 );
		// スケール
		this.transform.SetLocalScale( Mathf.Lerp( 1f, 0.75f, cc.CameraScaleRate() ) );
	}

	/// <summary>
	/// 時間セット
	/// </summary>
	/// <param name="_time">Time.</param>
	/// <param name="_timeAll">Time all.</param>
	public void SetTime( float _time, float _timeAll )
	{
		if( _time < 0 )
		{
			_time = 0;
		}

		int day = (int)_time / 86400;
		int hour = (int)_time % 86400 / 3600;
		int min = (int)_time % 3600 / 60;
		int sec = (int)_time % 60;
		if( day > 0 )
		{
			timer.text = day + "d " + hour + "h";
		}
		else if( hour > 0 )
		{
			timer.text = hour + "h " + min + "m";
		}
		else if( min > 0 )
		{
			timer.text = min + "m " + sec + "s";
		}
		else
		{
			timer.text = sec + "s";
		}

		gauge.fillAmount = ( _timeAll - _time ) / _timeAll;
	}
}
