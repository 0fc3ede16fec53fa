/*
 * Plain data holder pairing an integer id with one string value.
 */
using UnityEngine;

public class MstMainDto {

	public int id;
	public string string01;
}
