using UnityEngine;

public class SkiddingScript : MonoBehaviour
{
	// 1 leaves skid marks on, 0 turns them off.
	[System.NonSerialized]
	public static float skidAt;
}
