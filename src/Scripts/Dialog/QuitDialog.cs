using UnityEngine;
using UnityEngine.UI;

public class QuitDialog :DialogScale {

	public override void Initialize() {
		base.Initialize();
	}
	
	protected override void OnEnable(){
		base.OnEnable();
	}
	
	public override void CreatePrefab() {
		base.CreatePrefab();
	}
	
	protected override void Reset() {
		base.Reset();
	}

	///<summary>ダイアログを開く</summary>
	public override void Open()
	{
		if(isOpen) return;
		isOpen = true;
		
		TouchInvalid.On();
		
		if(jl != null){
			jl.gameObject.SetActive(true);
			jl.enabled = false;
			jl.alpha = backAlpha;
		}
		
		if(dialog != null){
			dialog.gameObject.SetActive(true);
			dialog.enabled = false;
			dialog.transform.SetLocalScale(1f);
		}

		DebugDisplay.AddText("DialogScale.Open():OK");
		OpenComplete();
	}

	///<summary>ダイアログを閉じる</summary>
	public override void Close(){
		if(!isOpen) return;
		isOpen = false;
		
		TouchInvalid.On();
		
		if(dialog != null){
			dialog.enabled = false;
			dialog.transform.SetLocalScale(1f);
		}
		
		if(jl != null){
			jl.enabled = false; 
			jl.alpha = backAlpha;
		}
		
		CloseComplete();
	}

	protected override void CloseComplete(){
		TouchInvalid.Off();
		jl.gameObject.SetActive(false);
		dialog.gameObject.SetActive(false);
	}

	private void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			Open();
		}
	}

	public void Quit(){
		Application.Quit();
	}
}
