using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 獲得したもの (アイコンか文字) を from から to へ time 秒かけて動かし、着いたら消える
/// 座標はスクリーン座標 (キャンバス上の position)
/// </summary>
public class AcquisitionObject : MonoBehaviour
{
	[SerializeField]
	private Image _image;

	[SerializeField]
	private Text _text;

	private Vector3 from;
	private Vector3 to;
	private float time;
	private float count;

	public void SetStart(Sprite sprite, Vector3 _from, Vector3 _to, float _time)
	{
		if (_image != null)
		{
			_image.sprite = sprite;
		}
		Begin(_from, _to, _time);
	}

	public void SetStart(string text, Vector3 _from, Vector3 _to, float _time)
	{
		if (_text != null)
		{
			_text.text = text;
		}
		Begin(_from, _to, _time);
	}

	private void Begin(Vector3 _from, Vector3 _to, float _time)
	{
		from = _from;
		to = _to;
		time = _time;
		count = 0f;
		transform.position = from;
		gameObject.SetActive(true);
	}

	void Update()
	{
		count += Time.deltaTime;
		if (time <= 0f || count >= time)
		{
			transform.position = to;
			gameObject.SetActive(false);
			return;
		}
		transform.position = Vector3.Lerp(from, to, count / time);
	}
}
