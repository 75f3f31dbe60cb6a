/*
 * Lays out one level through the stub engine and drives it. The constructor first resets the
 * engine, then creates the car object with its parts and values, the pick and drop points, the
 * checkpoints and the passengers, in that order. Run steps fixed 0.02 s frames, while Hit and
 * Crash deliver trigger and collision messages to the car at once, outside any frame. Status reads
 * the results back as one line.
 */
using System.Linq;
using UnityEngine;

// The level, built in code as the editor would lay it out: the car "Hummer" with its inspector values,
// the pick and drop points, three checkpoints and two waiting passengers.
public class Scene
{
	public PlayerCar_Script car;
	public GameObject[] passengers;

	public Scene(){
		// This must come before any GameObject is made: each new object adds itself to the
		// engine's list, and NewScene clears that list along with prefs, input and screen size.
		Engine.NewScene();
		GameObject hummer = new GameObject("Hummer");
		hummer.AddComponent<Rigidbody>();
		hummer.AddComponent<AudioSource>();
		car = hummer.AddComponent<PlayerCar_Script>();
		car.FrontLeftWheel = Part<WheelCollider>("FrontLeftWheel");
		car.FrontRightWheel = Part<WheelCollider>("FrontRightWheel");
		car.RearLeftWheel = Part<WheelCollider>("RearLeftWheel");
		car.RearRightWheel = Part<WheelCollider>("RearRightWheel");
		// Five ratios, so valid gear indices run from 0 to 4.
		car.GearRatio = new float[] { 4.5f, 3.0f, 2.0f, 1.5f, 1.0f };
		car.EngineTorque = 600;
		car.fuelConsume = true;
		car.righttexture = new GUIStyle();
		car.lefttexture = new GUIStyle();
		car.speedText = Part<GUIText>("speed");
		car.distance = Part<GUIText>("distance");
		car.coins = Part<GUIText>("coins");
		car.RacePadal = Part<GUITexture>("RacePadal");
		car.backPadal = Part<GUITexture>("backPadal");
		car.PadalTexture = new Texture2D[] { new Texture2D { name = "up" }, new Texture2D { name = "down" } };
		// Both pedals start on the first picture, "up".
		car.RacePadal.texture = car.backPadal.texture = car.PadalTexture[0];
		car.petrolBar = Part<GUITexture>("petrolBar");
		car.AccrationBar = Part<GUITexture>("AccrationBar");
		// Inactive objects are skipped by GameObject.Find and by the frame loop.
		car.petrolWarnning = new GameObject("petrolWarnning") { active = false };
		car.petrolWarnningSound = new AudioClip { name = "petrolWarnning" };
		car.gameOverMenu = new GameObject("gameOverMenu") { active = false };
		car.pauseButton = new GameObject("pauseButton");
		car.levelComplete = new GameObject("levelComplete") { active = false };
		car.coinsPrfeb = new GameObject("coin") { active = false };
		// Inactive templates; a clone made from one copies only its name plus "(Clone)" and its
		// tag, and starts active.
		car.prefebsArray = new GameObject[] { new GameObject("man") { active = false }, new GameObject("woman") { active = false } };

		new GameObject("pickpoint").transform.position = new Vector3(0, 0, 50);
		new GameObject("destinationpoint").transform.position = new Vector3(0, 0, 100);
		// n takes 2, 4 and 6, giving Cube2, Cube4 and Cube6 at z 20, 40 and 60.
		for(int n = 2; n <= 6; n += 2)
			new GameObject("Cube" + n) { tag = "Checkpoint" }.transform.position = new Vector3(0, 0, n * 10);
		passengers = new GameObject[] { new GameObject("passenger1"), new GameObject("passenger2") };
		foreach(GameObject passenger in passengers){
			// Passengers stand at z 50, the same spot as the pick point.
			passenger.transform.position = new Vector3(0, 0, 50);
			passenger.AddComponent<passenger_script>();
		}
	}

	/// <summary>
	/// Makes a new named scene object holding one fresh component of type T.
	/// </summary>
	static T Part<T>(string name) where T : Component, new() {
		return new GameObject(name).AddComponent<T>();
	}

	// Runs that many seconds of 50 frames each.
	public void Run(float seconds){
		// Rounds seconds × 50 to the nearest frame count: 0.02 gives 1 frame and 2.9 gives 145.
		// Anything under 0.01 s gives none.
		for(int i = 0; i < (int)(seconds * 50 + 0.5f); i++)
			Engine.Frame(0.02f);
	}

	// The car enters a trigger: the scene's object of that name, else a new object with that tag.
	public void Hit(string tag, string name = null){
		// With a name, Find returns null when no active object has that name, and the next line
		// then throws. Without one, each call makes a new object named and tagged as the tag.
		GameObject other = name == null ? new GameObject(tag) { tag = tag } : GameObject.Find(name);
		// Each call adds a fresh Collider to the other object. SendMessage reaches every
		// MonoBehaviour on the car immediately.
		car.gameObject.SendMessage("OnTriggerEnter", other.AddComponent<Collider>());
	}

	public void Crash(string tag){
		car.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = new GameObject(tag) { tag = tag }.AddComponent<Collider>() });
	}

	public string Status(){
		AudioSource sound = car.GetComponent<AudioSource>();
		// Bars are reported as pixelInset widths to one decimal, and "aboard" counts inactive
		// passengers. The level key adds 1 to loadedLevel, so level 0 reads LockedLevel1.
		return string.Format("speed {0} mph, distance {1}, coins {2} ({3}) | petrol {4:f1}, warning {5} | accel bar {6:f1} | pedals {7}/{8} | buttons {9} | torque {10:f0}, gear {11}, motor {12:f1}, steer {13:f2}, rear brake {14} | pitch {15:f2}, engine sound {16} | aboard {17} | game over {18}, level complete {19}, pause button {20} | LockedLevel{21} {22}, besttime {23:f2}",
			car.speedText.text, car.distance.text, car.coins.text, PlayerCar_Script.curentCoinsCount, car.petrolBar.pixelInset.width, car.petrolWarnning.active,
			car.AccrationBar.pixelInset.width, car.RacePadal.texture.name, car.backPadal.texture.name, GUI.buttons.Count, car.EngineTorque, car.CurrentGear,
			car.FrontLeftWheel.motorTorque, car.FrontLeftWheel.steerAngle, car.RearLeftWheel.brakeTorque, sound.pitch, sound.isPlaying,
			passengers.Count(p => !p.active), car.gameOverMenu.active, car.levelComplete.active, car.pauseButton.active,
			Application.loadedLevel + 1, PlayerPrefs.GetInt("LockedLevel" + (Application.loadedLevel + 1)), PlayerPrefs.GetFloat("besttime"));
	}
}
