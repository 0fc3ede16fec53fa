/*
 * Shows and hides a scaled dialog instantly: Open and Close snap the dialog scale and background
 * alpha rather than animating them, then call OpenComplete or CloseComplete. While values change,
 * TouchInvalid blocks input, and the Complete step lifts the block and invokes the matching
 * UnityEvent. The isOpen flag, shared by Open, Close and SetActive, makes a repeated Open or Close
 * return immediately.
 */
using UnityEngine;
using uTools;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogScale : DialogBase {
	
	[SerializeField] protected uTweenScale dialog;				//! ダイアログのパーツ.
	[SerializeField] protected uTweenAlpha jl;					//! 黒背景のパーツ.
	public UnityEvent openEvent;								//! 開いた時に呼ぶメソッド.
	public UnityEvent closeEvent;								//! 閉じたらを時に呼ぶメソッド.
	[HideInInspector] protected bool isOpen = false;
	
	/// <summary>
	/// 背景の透明度.
	/// </summary>
	/// <value>The olpha normal.</value>
	protected virtual float backAlpha{
		get{
		return 0.75f;
		}
	}
	
	/// <summary>
	/// Dialogパーツの非表示時のスケール値.
	/// </summary>
	/// <value>The close scale.</value>
	protected virtual Vector3 closeScale{
		get{
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// 自動設定可能なパーツを設定する.
	/// </summary>
	protected virtual void Reset(){
		// Reset runs when the component is added or reset in the editor, looking up descendants
		// named Dialog and Back.
		dialog = transform.FindDeep("Dialog").GetComponent<uTools.uTweenScale>();
		jl = transform.FindDeep("Back").GetComponent<uTools.uTweenAlpha>();
		return;
	}
	
	/// <summary>
	/// パーツを開くアニメーションを開始.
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
		if(jl != null){
			jl.enabled = false;
			jl.alpha = backAlpha;
		}
			if(dialog != null){
				// Disabling the tween first keeps it from overwriting the scale set on the next
				// line.
				dialog.enabled = false;
				dialog.transform.SetLocalScale(1f);
		}
	
		DebugDisplay.AddText("DialogScale.Open():OK");
		OpenComplete();
		
	}
		
	/// <summary>
	/// パーツが開くアニメーションを終えた時の処理.
	/// </summary>
	protected virtual void OpenComplete(){
		
		//押せるようにする.
		TouchInvalid.Off();
		openEvent.Invoke();
	}
	
	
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
		
			if(dialog != null){
				dialog.enabled = false;
				dialog.transform.SetLocalScale(1f);
		}
			if(jl != null){
				jl.enabled = false;
				jl.alpha = backAlpha;
			
			}
		
		//gameObjectを非Activeにする.
		gameObject.SetActive(false);
		// The object is inactive by now, but CloseComplete is a plain method call, so it and
		// closeEvent still run.
		CloseComplete();
	}
	/// <summary>
	/// 閉じ終わったイベント.
	/// </summary>
	protected virtual void CloseComplete(){
		
		//押せるようにする.
		TouchInvalid.Off();
		
		//閉じたらを時に呼ぶメソッドを実行.
		Deactive();
		closeEvent.Invoke();
		
		
	}
	
	
	/// <summary>
	/// Sets visibility and isOpen together, so a later Open or Close is not skipped by the guard.
	/// </summary>
	public void SetActive(bool _isActive){
		gameObject.SetActive(_isActive);
		isOpen = _isActive;
	}
	
	/// <summary>
	/// Lets the background Image catch raycasts; it does nothing if jl or its Image is absent.
	/// </summary>
	public void SetRaycastTarget() {
		if (jl != null) {
			Image image = jl.GetComponent<Image>();
			if (image != null) {
				image.raycastTarget = true;
			}
		}
	}
}
