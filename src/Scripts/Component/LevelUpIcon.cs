/*
 * Shows a building icon and caption; the sprite path ends in the type number and "_1", so type 3
 * loads "building_3_1".
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelUpIcon : MonoBehaviour {
	#region SerializeField

	[SerializeField]
	Image						image;
	[SerializeField]
	Text						des;

	#endregion

	#region Method

	public void SetInfo(int _buildingType, string _des)
	{
		image.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Field/Building/building_" + _buildingType.ToString () + "_1");
		des.text = _des;
	}

	#endregion
}
