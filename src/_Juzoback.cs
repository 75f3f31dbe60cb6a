/*
 * Holds a single static flag, shared rather than per object.
 */
using UnityEngine;

public class _Juzoback : MonoBehaviour
{
	[System.NonSerialized]
	public static bool At_Game_Over;
}
