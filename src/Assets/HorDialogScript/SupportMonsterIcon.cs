/*
 * Shows a monster icon by loading a sprite named after the given base id into the serialized
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

public class SupportMonsterIcon : MonoBehaviour {
	[SerializeField]
	private Image monsterIcon;

	public void SetInfo(int _mstUnitBaseId) {
		monsterIcon.sprite = Resources.Load<Sprite>(("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + _mstUnitBaseId.ToString()), "");
	}
}
