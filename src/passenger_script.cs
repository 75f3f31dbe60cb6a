using UnityEngine;

// A passenger waiting at the pick point. It boards once the car is held there; when the last one is
// aboard, the brake lets go.
public class passenger_script : MonoBehaviour
{
	[System.NonSerialized]
	public static bool allpickup;
	private static int waiting;

	public void Awake(){
		allpickup = false;
		waiting = 0;
	}

	public void Start(){
		waiting++;
	}

	public void Update(){
		if(PlayerCar_Script.IsPick){
			gameObject.active = false;
			waiting--;
			if(waiting == 0){
				allpickup = true;
				PlayerCar_Script.IsBrake = false;
			}
		}
	}
}
