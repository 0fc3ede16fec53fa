using UnityEngine;
using uTools;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogPosition : DialogBase{
	[SerializeField] protected uTweenPosition dialog;								//! ダイアログ.
	[SerializeField] protected uTweenAlpha back;									//! 黒背景.
	public UnityEvent openEvent;													//! 開いた時に呼ぶメソッド.
	public UnityEvent closeEvent;													//! 閉じた時に呼ぶメソッド.
	protected bool isOpen = false;
	
	/// <summary>
	/// 背景の非表示状態時の透明度.
	/// </summary>
	/// <value>The olpha normal.</value>
	protected virtual float backAlpha{
		get{
		return 0.75f;
		}
	}
	
	/// <summary>
	/// 閉じた時のダイアログパーツの位置.
	/// </summary>
	/// <value>The get close position.</value>
	protected Vector3 closePos{
		get{
			return new Vector3(0, -450f, 0);
		}
	}
	
	/// <summary>
	/// コンポーネントなどを自動で取得.
	/// </summary>
	protected virtual void Reset(){
		dialog = transform.FindDeep("Dialog").GetComponent<uTools.uTweenPosition>();
		back = transform.FindDeep("Back").GetComponent<uTools.uTweenAlpha>();
		return;
	}
	
	/// <summary>
	/// 開くアニメーション再生.
	/// </summary>
	public virtual void Open(){
		
		if(isOpen == true){
			return;
		}
		else{
			isOpen = true;
		}
		
		//押せないようにする.
		TouchInvalid.On();
		
		//gameObjectをActiveする.
		gameObject.SetActive(true);
		
		//各種tweenコンポーネントを非アクティブにして、アニメーションを自分で制御できるように.
		if(back != null){
			back.enabled = false;
			back.alpha = backAlpha;
		}
		//位置をリセット.
		if(dialog != null){
			dialog.enabled = false;
			dialog.transform.SetLocalPosition(Vector3.zero);
		}
		
		OpenComplete();
		
	}
	
	/// <summary>
	/// 開き終わった処理
	/// </summary>
	protected virtual void OpenComplete(){
		
			//押せるように.
			TouchInvalid.Off();
			
			//開いた時に呼ぶメソッドを実行.
			openEvent.Invoke();
	}
	
	/// <summary>
	/// 閉じるアニメーション再生.
	/// </summary>
	public virtual void Close(){
		
			if(isOpen == false){
				return;
			}
			else{
				isOpen = false;
			}
			
			//押せないようにする.
			TouchInvalid.On();
			
			//各種tweenコンポーネントを非アクティブにして、アニメーションを自分で制御できるように.
			if(back != null){
				back.enabled = false;
				back.alpha = backAlpha;
			}
			
			//位置をリセット.
			if(dialog != null){
				dialog.enabled = false;
				dialog.transform.SetLocalPosition(closePos);
			}
			
			//gameObjectを非Activeにする.
			gameObject.SetActive(false);
			
			CloseComplete();
			
	}
	
	/// <summary>
	/// 閉じ終わった.
	/// </summary>
	protected virtual void CloseComplete(){
		
		//押せるようにする.
		TouchInvalid.Off();
		
		//閉じたらを時に呼ぶメソッドを実行.
		closeEvent.Invoke();
		
		//非表示にする.
		Deactive();
		
	}
}
