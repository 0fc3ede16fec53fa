using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 付けたオブジェクト以下の画像をタッチの判定対象 (raycastTarget) にする
/// </summary>
public class AddRaycastTarget : MonoBehaviour
{
	void Start()
	{
		Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
		for (int i = 0, max = graphics.Length; i < max; i++)
		{
			graphics[i].raycastTarget = true;
		}
	}
}
