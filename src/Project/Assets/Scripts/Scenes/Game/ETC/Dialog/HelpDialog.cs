using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

/// <summary>
/// ヘルプダイアログ
/// </summary>
public class HelpDialog : DialogScale {
	
	/// <summary>
	/// 説明文が表示されるNode
	/// </summary>
	[SerializeField]
	private GameObject _content;
	/// <summary>
	/// 説明文のプレハブ
	/// </summary>
	[SerializeField]
	private HelpDialogNode _node;
	/// <summary>
	/// 生成したNodeのリスト
	/// </summary>
	private System.Collections.Generic.List<HelpDialogNode> _nodeList;
	
	/// <summary>
	/// リセットする
	/// </summary>
	public override void Open ()
	{
		// コンテントをゼロにする
		_content.transform.localPosition = Vector3.zero;
		
		// 基底クラスを呼ぶ
		base.Open();
	}
	/// <summary>
	/// プレハブを生成する
	/// </summary>
	public override void CreatePrefab ()
	{
		// 基底クラスを呼ぶ
		base.CreatePrefab();
		// 説明文リストを初期化
		_nodeList = new System.Collections.Generic.List<HelpDialogNode>();
		// 定義から表示するノードを作成する
		for (int i = 0; i < Define.Help.Length; i++) {
			// indexがグループの識別なので、1000番以上は無視する
			if(0 > Define.Help[i].Index || 1000 <= Define.Help[i].Index){
				continue;
			}
			// ノードを生成する
			HelpDialogNode node = _node.gameObject.Clone<HelpDialogNode>();
			// 親を設定
			node.transform.SetParent(_content.transform);
			// 定義をセット
			node.SetInfo(Define.Help[i]);
			// 表示する
			node.gameObject.SetActive(true);
			// リストに追加
			_nodeList.Add(node);
		}
	}
}
