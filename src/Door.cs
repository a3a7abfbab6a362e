/*
 * Inspector data only: transforms for door, vanne and valve, plus rotation and height limits, with
 * no behaviour.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
	public Transform door;
	public Transform vanne;
	public Transform valve;

	public float minVanneHeight;
	public bool containValve;

	public float maxRotation = 69;
	public float maxValveRotation = 720;
	public float maxVanneHeight = -0.8f;
}
