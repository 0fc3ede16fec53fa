/*
 * Building with no menu selection; its confirmation only logs a message that depends on whether
 * type is 1, and start and finish defer to the base.
 */
using UnityEngine;

public class BuildingSummon : BuildingBase
{
	public override void SelectMenu ()
	{
	}

	public override void ConfirmationWindowYesResult( int type )
	{
		if( type == 1 )
		{
			Debug.Log("ゴールドをガチャる！！！！！");
		}else{
			Debug.Log("シルバーをガチャる！！！！！");
		}
	}

	public override void StartAction ( MstBuildingMenuDto _bm )
	{
		base.StartAction ( _bm );
	}

	public override void FinishAction ()
	{
		base.FinishAction ();
	}
}
