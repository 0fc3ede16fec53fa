/*
 * Lists monster sprites as clickable icons; a click loads the monster prefab with that number into
 * the display and closes the dialog. OnValidate keeps the sprites in numeric order, and
 * CreatePrefab rebuilds one icon per sprite, passing each its 1-based position as the index.
 */
using System;
using JALNEDOR;
using UnityEngine;

public class TestAllUnitCatalogTialog : DialogScale
{
	[SerializeField]
	TestUnitDisplay display;
	[SerializeField]
	TestIcon icon;
	[SerializeField]
	Sprite[] sprite;

	TestIcon[] icons;

	void OnValidate(){
		if(sprite!=null)
		{
			// Bubble sort on the number left after removing the prefix, so monster_10 moves after
			// monster_2; pairs with a null sprite are skipped.
			for(int i=0,iMax=sprite.Length;i<iMax;i++)
			{
				for(int p=1,pMax=sprite.Length;p<pMax;p++){
					int prev = p-1;
				
					Sprite target = sprite[p];
					Sprite prevTarget = sprite[prev];
				
					if(target==null||prevTarget==null)continue;
				
					string targetName = target.name.Replace("monster_",string.Empty);
					string prevName = prevTarget.name.Replace("monster_",string.Empty);
				
					if(int.Parse(targetName) < int.Parse(prevName))
					{
						Sprite tmp = sprite[p];
						sprite[p] = sprite[prev];
						sprite[prev] = tmp;	

					}
				}
			}
		}
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();

		if(this.icons != null)
		{
			// Earlier clones are destroyed first, so calling CreatePrefab again does not add a
			// second set of icons.
			for(int i = 0, iMax = this.icons.Length; i < iMax; i++) this.icons[i].gameObject.Destroy();
		}

		this.icons = new TestIcon[this.sprite.Length];

		for(int i = 0, iMax = this.sprite.Length; i < iMax; i++)
		{
			this.icons[i] = this.icon.gameObject.Clone<TestIcon>();

			// The index is the position plus one, so the third sprite's icon loads
			// Prefabs/Monster/Monster3 when clicked.
			this.icons[i].Initialize(i + 1, this.sprite[i]);
			this.icons[i].gameObject.SetActive(true);

			this.icons[i].OnClick = this.ClickIcon;
		}
	}

	public void ClickIcon(int index)
	{
		GameObject prefab = Resources.Load<GameObject>(string.Format("Prefabs/Monster/Monster{0}", index));

		Animator animator = Instantiate(prefab).GetComponent<Animator>();

		this.display.Set(animator);

		this.Close();
	}
}
