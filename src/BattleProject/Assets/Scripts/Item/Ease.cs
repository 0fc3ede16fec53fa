using UnityEngine;

/// <summary>
/// イージング：from から to へ、t (0〜1) の進み具合に応じた値を返す
/// </summary>
public static class Ease
{
	/// <summary>一定の速さ</summary>
	public static float Linear(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		return from + (to - from) * t;
	}

	/// <summary>始めが速く、終わりにかけて減速する (2次)</summary>
	public static float OutQuad(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		return from + (to - from) * t * (2f - t);
	}
}
