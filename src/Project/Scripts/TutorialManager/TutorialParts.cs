/*
 * A dialogue panel that plays a list of phases, each with typed-out text and a character
 * animation. A click either completes the current text or moves to the next phase. After the last
 * phase, the panel asks its manager for the step after the one it was bound to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialParts : MonoBehaviour
{
	private TutorialManagerBase tmb;
	private int partsIdx;

	[SerializeField]
	private Text comment;

	/// <summary>
	/// 1:笑顔
	/// 2:睨み顔
	/// 3:焦り顔
	/// 4:びっくり顔
	/// 5:悲しみ顔
	/// </summary>
	[SerializeField]
	MonsterAnimation ma;

	[SerializeField]
	private TutorialFase[] fase;

	[Serializable]
	class TutorialFase
	{
		public int animationIdx;
		public String texts;


		public String textsEn;
	}

	private int tutorialIdx = 0;

	private String text;

	private float count = 0;

	private int textLength = 0;

	private bool endText = false;


	private float textCount = 0.025f;

	public void SetInfo(int _partsIdx, TutorialManagerBase _tmb)
	{
		//基幹マネの設定
		if (tmb != null) return;
		// Only the first SetInfo call binds the panel; later calls return early, so each panel
		// serves one step.
		tmb = _tmb;
		partsIdx = _partsIdx;


		comment.text = string.Empty;
		textLength = 0;
		count = 0;
		tutorialIdx = 0;
		endText = false;
		if (CityDataManager.Language == Language.English)
		{
			// The serialized text holds a literal backslash-n, which is turned into a real line
			// break here.
			text = fase[tutorialIdx].textsEn.Replace("\\n", "\n");
		}
		else
		{
			text = fase[tutorialIdx].texts.Replace("\\n", "\n");
		}
		SetAnimation (fase[tutorialIdx].animationIdx);
	}





	// Update is called once per frame
	void Update ()
	{
		UpdateText ();
	}

	private void UpdateText()
	{
		if (text == null) return;
		// Unscaled time keeps the text typing while timeScale is 0. count resets to 0 instead of
		// carrying over, so at most one character appears per frame: 40 per second at 0.025 s, but
		// only 30 at 30 fps.
		count += Time.unscaledDeltaTime;
		if (count >= textCount)
		{
			count = 0;
			if(fase.Length > tutorialIdx && textLength < text.Length)
			{
				textLength++;
				comment.text = text.Substring(0, textLength);
				if (textLength == text.Length)
				{
					endText = true;
				}
			}
		}
	}

	public void OnClick()
	{
		//テキスト終わってんならネクスト
		if (endText)
		{
			NextFase ();
		}
		//テキスト終わってないなら飛ばす
		else
		{
			AllText ();
		}
	}

	public void AllText()
	{
		comment.text = text;
		textLength = text.Length;
		endText = true;
		return;
	}

	public void NextFase()
	{
		//フェイズの縛り
		if(tutorialIdx >= fase.Length) return;
		// After the last phase the index equals fase.Length, so SetIdx is requested once and later
		// clicks return at the guard.
		tutorialIdx++;

		//フェイズ終わった時にIdx増やして終わる
		if(tutorialIdx >= fase.Length)
		{
			tmb.SetIdx(partsIdx + 1);
			return;
		}

		comment.text = string.Empty;
		textLength = 0;
		count = 0;
		endText = false;
		if (CityDataManager.Language == Language.English)
		{
			text = fase[tutorialIdx].textsEn.Replace("\\n", "\n");
		}
		else
		{
			text = fase[tutorialIdx].texts.Replace("\\n", "\n");
		}
		SetAnimation (fase[tutorialIdx].animationIdx);
	}

	public void SetAnimation(int _idx)
	{
		ma.Play ("Motion" + _idx);
	}
}
