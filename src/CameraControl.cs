/*
 * Holds one static flag, blockInputs, false until set and shared across scenes.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
	public static bool blockInputs = false;
}
