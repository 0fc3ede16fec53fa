/*
 * Passes the category index bound to each button on to the UnitDetailDialog, which handles the
 * choice; the lifecycle overrides only call the base versions.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LessonCategoryDialog : DialogScale
{
	#region SerializeField

	[SerializeField]
	UnitDetailDialog udd;

	#endregion

	#region Method

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public void ClickButton(int _category)
	{
		udd.ClickCategory (_category);
	}

	#endregion
}
