/*
 * Holds a single static flag, shared rather than per object.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
	[System.NonSerialized]
	public static bool is_Sound_On;
}
