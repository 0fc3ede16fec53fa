using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 読み込みの進み具合 (0〜1) をスライダーと % の文字で表示する
/// </summary>
public class LoadingProgress : MonoBehaviour
{
	[SerializeField]
	private Slider _slider = null;

	[SerializeField]
	private Text _text = null;

	public float Value
	{
		set
		{
			float progress = Mathf.Clamp01(value);
			if (_slider != null)
			{
				_slider.value = progress;
			}
			if (_text != null)
			{
				// The value is truncated, so 0.999 shows "99%" and only exactly 1 shows "100%".
				_text.text = ((int)(progress * 100f)) + "%";
			}
		}
	}
}
