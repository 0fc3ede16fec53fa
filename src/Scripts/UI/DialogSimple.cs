/*
 * Toggles a dialog with no tweens or input blocking. The isOpen flag makes a repeated Open or
 * Close do nothing.
 */
using UnityEngine;
using uTools;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogSimple : DialogBase{
	
	protected bool isOpen = false;
	
	/// <summary>
	/// 開くアニメーション再生.
	/// </summary>
	public virtual void Open() {
		if (isOpen == true){
			return;
		}
		else{
			isOpen = true;
		}
		
		//gameObjectをActiveする.
		gameObject.SetActive(true);
		
	}
	
	/// <summary>
	/// 閉じるアニメーション再生.
	/// </summary>
	public virtual void Close()	{
		
		if(isOpen == false){
			return;
		}
		else{
			isOpen = false;
		}
		
		//非表示にする.
		Deactive();
	}
	
}
