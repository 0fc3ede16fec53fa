/*
 * Copies the hue, saturation and value fields into the material's _Hue, _Saturation and _Value
 * properties whenever inspector values change.
 */
using UnityEngine;
using UnityEngine.UI;

public class HSVSetter : MonoBehaviour
{
	[SerializeField]
	private Material mat;

	[Range(0f, 360f)]
	public float hue;

	[Range(0f, 1f)]
	public float saturation;

	[Range(0f, 1f)]
	public float value;

	/// <summary>
	/// On Reset the target becomes the material of a Graphic on the same object, if there is one.
	/// </summary>
	void Reset()
	{
		Graphic graphic = this.GetComponent<Graphic>();
		if(graphic != null) this.mat = graphic.material;
	}

	void OnValidate()
	{
		if(this.mat == null) return;

		mat.SetFloat("_Hue", this.hue);
		mat.SetFloat("_Saturation", this.saturation);
		mat.SetFloat("_Value", this.value);
	}
}
