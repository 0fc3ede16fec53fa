/*
 * Registers this component through CityCamera.Invalid every time it is enabled.
 */
using UnityEngine;

public class CityCameraInvalid : MonoBehaviour
{
	private void OnEnable()
	{
		CityCamera.Invalid(this);
	}
}
