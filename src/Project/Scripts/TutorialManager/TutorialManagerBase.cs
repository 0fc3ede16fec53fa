/*
 * Holds tutorial state shared through statics: which tutorial runs, its current step and whether
 * any is active. Start sets the step to -1, so a subclass's first SetIdx(0) passes its
 * increasing-index check. FinishTutorial clears all of it and hides the object.
 */
using UnityEngine;

public class TutorialManagerBase : MonoBehaviour
{
	public static bool isTutorial = false;
	public static int tutorialId { get; protected set; }
	public static int tutorialIdx { get; private set; }

	[SerializeField]
	protected GameObject back;

	[SerializeField]
	protected TutorialParts[] tps;

	[SerializeField]
	protected Vector2[] backPos;

	protected Vector2 backOutPos = new Vector2(0, -300);

	public virtual void Start()
	{
		isTutorial = true;
		tutorialIdx = -1;
	}

	public virtual void SetIdx(int _idx)
	{
		tutorialIdx = _idx;
		DebugDisplay.AddText("Id:" + tutorialId + ",Idx:" + tutorialIdx);
	}


	//チュートリアルが終わった時に呼ぶ
	public void FinishTutorial()
	{
		isTutorial = false;
		tutorialIdx = 0;
		tutorialId = 0;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// True when any argument equals the current step; with no arguments it returns false.
	/// </summary>
	public static bool IsTuttorialIdx(params int[] _idx)
	{
		for (int i = 0, length = _idx.Length; i < length; i++)
		{
			if (_idx[i] == tutorialIdx) return true;
		}

		return false;
	}


	public void AddNowInfo()
	{
		DebugDisplay.AddText("Id:" + tutorialId + ",Idx:" + tutorialIdx);
	}

	public void AddString(string _str)
	{
		DebugDisplay.AddText(_str);
	}

}
