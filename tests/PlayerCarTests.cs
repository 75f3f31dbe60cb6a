/*
 * Exercises the car script on the example level. xUnit makes a new class instance per test, so
 * each test gets a fresh Scene and a reset engine. Tests set inputs, prefs, velocity, wheel rpm or
 * position, advance time with Run at 50 frames a second, and fire Hit or Crash. They then assert
 * on the car's fields, its GUI parts and the scripts' statics. Those statics are not reset by the
 * scene, so a test that depends on one sets it first.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test builds the example's level and runs it as the host does; the script's statics are set here.
public class PlayerCarTests
{
	/// <summary>
	/// The field initializer runs before the constructor, so prefs and screen are already reset
	/// before any test writes them.
	/// </summary>
	Scene scene = new Scene();
	PlayerCar_Script car;
	StringWriter log = new StringWriter();

	public PlayerCarTests(){
		car = scene.car;
		// Debug.Log writes to standard error, so this writer collects PlayOneShot and exception
		// lines for the asserts that count them.
		Console.SetError(log);
	}

	[Fact]
	public void StartResetsTheRunAndScalesTheLayout(){
		// Set before the first frame, which calls Awake and Start on every new behaviour before
		// any update, so the asserts below show what Start resets.
		PlayerCar_Script.IsBrake = PlayerCar_Script.IsPick = true;
		PlayerCar_Script.curentCoinsCount = 50;
		PlayerPrefs.SetFloat("besttime", 42.5f);
		Screen.width = 1600;
		Screen.height = 960;
		scene.Run(0.02f);

		Assert.NotNull(car.lefttexture.normal.background);
		Assert.NotNull(car.righttexture.active.background);
		Assert.False(PlayerCar_Script.IsBrake || PlayerCar_Script.IsPick);
		Assert.Equal(0, PlayerCar_Script.curentCoinsCount);
		Assert.True(Sound.is_Sound_On);
		Assert.True(car.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(-1.5f, car.GetComponent<Rigidbody>().centerOfMass.y);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(42.5f, PlayerCar_Script.besttime);
		Assert.Equal(-600, car.AccrationBar.pixelInset.width);
		// Input.touches stays in force until replaced, so every later frame still sees this touch.
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(1500, 200) } };
		scene.Run(0.02f);
		Assert.Equal(200, car.FrontLeftWheel.motorTorque, 3);
	}

	[Fact]
	public void GarageUpgradesSetTorqueSuspensionTyresAndFuelDrain(){
		PlayerPrefs.SetInt("EngValue", 2);
		PlayerPrefs.SetInt("SusValue", 3);
		PlayerPrefs.SetInt("TyrValue", 1);
		PlayerPrefs.SetInt("FeulValue", 3);
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		// Run(1) is 50 frames of 0.02 s.
		scene.Run(1);

		Assert.Equal(700, car.EngineTorque);
		foreach(WheelCollider wheel in new[] { car.FrontLeftWheel, car.FrontRightWheel, car.RearLeftWheel, car.RearRightWheel }){
			Assert.Equal(0.06f, wheel.suspensionSpring.targetPosition, 4);
			Assert.Equal(10, wheel.forwardFriction.extremumSlip);
		}
		// The expected width traces as -22 × 800 = -17600, ÷ 480f = -36.67, ÷ 28 = -1.31. Dividing
		// by the float 480f keeps the step from being integer division.
		Assert.Equal(-22 * 800 / 480f / 28, car.petrolBar.pixelInset.width, 2);
	}

	[Fact]
	public void HeldPedalsDriveTheFrontWheelsAndSwapThePictures(){
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(740, 120) } };
		scene.Run(0.02f);
		Assert.Equal(200, car.FrontLeftWheel.motorTorque, 3);
		Assert.Equal(200, car.FrontRightWheel.motorTorque, 3);
		Assert.Equal("down", car.RacePadal.texture.name);
		Assert.Equal("up", car.backPadal.texture.name);

		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(580, 120) } };
		scene.Run(0.02f);
		Assert.Equal(-200, car.FrontRightWheel.motorTorque, 3);
		Assert.Equal("up", car.RacePadal.texture.name);
		Assert.Equal("down", car.backPadal.texture.name);
	}

	[Fact]
	public void PedalRules(){
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(740, 120) } };
		scene.Run(0.02f);
		// A Moved touch is expected to give 600 ÷ 4.5 × 0.005 ≈ 0.667 torque, against 200 for a
		// Stationary one; 4.5 is the first gear ratio from Scene.
		Assert.Equal(600 / 4.5f * 0.005f, car.FrontLeftWheel.motorTorque, 4);
		Assert.Equal("up", car.RacePadal.texture.name);

		// With the pause button inactive, the held pedal still drives at 200, but the picture is
		// expected to stay "up".
		car.pauseButton.active = false;
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(740, 120) } };
		scene.Run(0.02f);
		Assert.Equal(200, car.FrontLeftWheel.motorTorque, 3);
		Assert.Equal("up", car.RacePadal.texture.name);

		PlayerPrefs.SetInt("steering", 1);
		PlayerCar_Script.xAxis = 1;
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(400, 300) } };
		scene.Run(0.02f);
		Assert.Equal(0, car.FrontLeftWheel.steerAngle);
	}

	[Fact]
	public void ButtonsOrTiltSteerTheFrontWheels(){
		PlayerPrefs.SetInt("steering", 1);
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(130, 50) } };
		scene.Run(0.02f);
		Assert.Equal(10, car.FrontLeftWheel.steerAngle);
		Assert.Equal(10, car.FrontRightWheel.steerAngle);
		// GUI.buttons is cleared each frame before the updates and filled by OnGUI, so it counts
		// only the last frame: two with button steering, none after steering is set to 0.
		Assert.Equal(2, GUI.buttons.Count);

		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(20, 50) } };
		scene.Run(0.02f);
		Assert.Equal(-10, car.FrontRightWheel.steerAngle);

		PlayerPrefs.SetInt("steering", 0);
		Input.touches = new Touch[0];
		Input.acceleration = new Vector3(0.5f, 0, 0);
		scene.Run(0.02f);
		Assert.Equal(8, car.FrontLeftWheel.steerAngle, 4);
		Assert.Empty(GUI.buttons);
	}

	[Fact]
	public void GearboxEngineSoundAndDragFollowTheWheels(){
		// rpm is set by hand because the stub has no physics, and it keeps that value until
		// changed.
		car.FrontLeftWheel.rpm = car.FrontRightWheel.rpm = 2000;
		scene.Run(0.02f);
		Assert.Equal(4, car.CurrentGear);

		car.FrontLeftWheel.rpm = car.FrontRightWheel.rpm = 300;
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 25);
		scene.Run(0.02f);
		Assert.Equal(0, car.CurrentGear);
		Assert.Equal(0.45f, car.GetComponent<AudioSource>().pitch, 4);
		Assert.Equal(0.1f, car.GetComponent<Rigidbody>().drag, 4);
	}

	[Fact]
	public void ShiftGearsKeepsTheGearWhenNoRatioFits(){
		car.CurrentGear = 2;
		car.FrontLeftWheel.rpm = car.FrontRightWheel.rpm = 5000;
		scene.Run(0.02f);
		Assert.Equal(2, car.CurrentGear);
		Assert.Equal(1, car.GetComponent<AudioSource>().pitch);

		car.FrontLeftWheel.rpm = car.FrontRightWheel.rpm = 100;
		scene.Run(0.02f);
		Assert.Equal(2, car.CurrentGear);
	}

	[Fact]
	public void SpeedDistanceAndAccelerationBarFollowTheCar(){
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		// 250 frames at a constant velocity of 10.
		scene.Run(5);
		Assert.Equal("22", car.speedText.text);
		Assert.Equal("11", car.distance.text);

		car.EngineTorque = 300;
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(740, 120) } };
		scene.Run(0.02f);
		Assert.Equal(-140, car.AccrationBar.pixelInset.width, 3);
	}

	[Fact]
	public void AccelerationBarRules(){
		scene.Run(0.02f);
		car.EngineTorque = 300;
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(580, 120) } };
		scene.Run(0.02f);
		Assert.Equal(-140, car.AccrationBar.pixelInset.width, 3);

		car.EngineTorque = 600;
		scene.Run(0.02f);
		Assert.Equal(0, car.AccrationBar.pixelInset.width);
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(740, 120) } };
		scene.Run(0.02f);
		Assert.Equal(0, car.AccrationBar.pixelInset.width);
	}

	[Fact]
	public void FuelDrainsWarnsAndEndsTheRunWhenEmpty(){
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 100);
		scene.Run(4.5f);
		Assert.True(car.petrolWarnning.active);
		// Splitting yields one more piece than there are matches, so 2 means the warning played
		// exactly once in 225 frames.
		Assert.Equal(2, log.ToString().Split("PlayOneShot petrolWarnning").Length);

		// 4.5 + 5.5 s gives 500 frames in total, with the menu still hidden; the next 250 frames
		// are expected to show it.
		scene.Run(5.5f);
		Assert.True(car.petrolBar.pixelInset.width <= -160);
		Assert.InRange(car.EngineTorque, 1, 599);
		Assert.False(car.gameOverMenu.active);
		scene.Run(5);
		Assert.True(car.gameOverMenu.active);
	}

	[Fact]
	public void FuelWarningRules(){
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 100);
		// 4.54 × 50 + 0.5 truncates to 227 frames, with the warning still off; within 10 more
		// frames it is on.
		scene.Run(4.54f);
		Assert.False(car.petrolWarnning.active);
		scene.Run(0.2f);
		Assert.True(car.petrolWarnning.active);
		// The log is cumulative, so 3 pieces means two plays. The count staying at 3 after the
		// second scene means that scene, with pref sound 1, played none.
		Assert.Equal(3, log.ToString().Split("PlayOneShot petrolWarnning").Length);

		// A new Scene resets the engine, but the car field still holds the old car, so the rest
		// uses scene.car.
		scene = new Scene();
		PlayerPrefs.SetInt("sound", 1);
		scene.car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 100);
		scene.Run(4.5f);
		Assert.True(scene.car.petrolWarnning.active);
		Assert.False(scene.car.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(3, log.ToString().Split("PlayOneShot petrolWarnning").Length);
	}

	[Fact]
	public void PickUpsAddTorqueFuelAndCoinsAndAreDestroyed(){
		PlayerPrefs.SetInt("EngValue", 2);
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		scene.Run(1);
		scene.Hit("Torque");
		Assert.Equal(1200, car.EngineTorque);
		scene.Hit("petrol");
		Assert.Equal(0, car.petrolBar.pixelInset.width);
		Assert.Equal(600, car.EngineTorque);
		scene.Hit("Petrolchek");
		Assert.Equal(1100, car.EngineTorque);
		scene.Hit("c50");
		scene.Hit("c100");
		scene.Hit("c500");
		// 650 is 50 + 100 + 500 from the three coin pickups, with the count starting at 0.
		Assert.Equal("650", car.coins.text);
		foreach(string tag in new[] { "petrol", "Petrolchek", "c50", "c100", "c500" })
			Assert.Null(GameObject.Find(tag));
	}

	[Fact]
	public void CheckpointsPutACoinTwoAhead(){
		scene.Run(0.02f);
		scene.Hit("Checkpoint", "Cube2");
		Assert.Null(GameObject.Find("Cube2"));
		// Cube2 stands at z 20, and the coin clone is expected at z 40, where Cube4 stands.
		Assert.Equal(40, GameObject.Find("coin(Clone)").transform.position.z);
	}

	[Fact]
	public void CheckpointOutOfTurnIsPassedOver(){
		scene.Run(0.02f);
		scene.Hit("Checkpoint", "Cube4");
		Assert.NotNull(GameObject.Find("Cube4"));
		Assert.Null(GameObject.Find("coin(Clone)"));
	}

	[Fact]
	public void PassengersBoardAtThePickPointAndLeaveAtTheDropPoint(){
		car.transform.position = new Vector3(0.9f, 0, 49.1f);
		// Objects update in creation order, so the car's FixedUpdate and Update run before the
		// passengers' Update. One frame is enough for both to board.
		scene.Run(0.02f);
		Assert.True(passenger_script.allpickup);
		Assert.All(scene.passengers, p => Assert.False(p.active));
		Assert.False(PlayerCar_Script.IsBrake);

		car.transform.position = new Vector3(1.4f, 0, 101.4f);
		scene.Run(0.02f);
		// The man clone is expected at the car's z, not at the drop point's z of 100.
		Assert.Equal(101.4f, GameObject.Find("man(Clone)").transform.position.z);
		Assert.NotNull(GameObject.Find("woman(Clone)"));
		// The level-complete screen is expected to appear between 2.9 and 3.1 s after the drop
		// frame.
		scene.Run(2.9f);
		Assert.False(car.levelComplete.active);
		scene.Run(0.2f);
		Assert.True(car.levelComplete.active);
	}

	[Fact]
	public void PassengerRules(){
		car.transform.position = new Vector3(0, 0, 100);
		scene.Run(3.2f);
		Assert.False(PlayerCar_Script.IsBrake);
		Assert.Null(GameObject.Find("man(Clone)"));

		car.transform.position = new Vector3(0, 0, 50);
		scene.Run(0.02f);
		scene.Run(0.02f);
		Assert.False(PlayerCar_Script.IsBrake);
	}

	[Fact]
	public void RearBrakeHoldsWhileBrakedAtAStop(){
		scene.Run(0.02f);
		Assert.Equal(0, car.RearLeftWheel.brakeTorque);
		Assert.Equal(1, SkiddingScript.skidAt);

		car.transform.position = new Vector3(0, 0, 50);
		scene.Run(0.02f);
		car.transform.position = new Vector3(0, 0, 100);
		// 0.04 s is two frames at the drop point, after one frame at the pick point.
		scene.Run(0.04f);
		Assert.Equal(1000, car.RearLeftWheel.brakeTorque);
		Assert.Equal(1000, car.RearRightWheel.brakeTorque);
		Assert.Equal(0, SkiddingScript.skidAt);
	}

	[Fact]
	public void CrashIntoTrafficEndsTheRun(){
		// A static left over from other tests, so it is cleared first.
		_Juzoback.At_Game_Over = false;
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		scene.Run(1);
		scene.Crash("trafic");
		// Stops on the first frame the menu shows, with a cap of 200 frames (4 s).
		for(int frame = 0; frame < 200 && !car.gameOverMenu.active; frame++)
			scene.Run(0.02f);

		Assert.True(car.gameOverMenu.active);
		Assert.False(car.pauseButton.active);
		Assert.Equal(0, Time.timeScale);
		Assert.False(car.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0, SkiddingScript.skidAt);
		Assert.True(_Juzoback.At_Game_Over);
		Assert.Equal(6, PlayerCar_Script.curentCoinsCount);
	}

	[Fact]
	public void GameOverWaitsForTheCrashAndTheTrigger(){
		scene.Run(0.02f);
		scene.Crash("trafic");
		// 1.9 s after the crash, the menu is still expected to be hidden.
		scene.Run(1.9f);
		Assert.False(car.gameOverMenu.active);

		scene = new Scene();
		scene.Run(0.02f);
		scene.Hit("gameOver");
		// After the trigger, the menu is expected between 2.9 and 3.1 s.
		scene.Run(2.9f);
		Assert.False(scene.car.gameOverMenu.active);
		scene.Run(0.2f);
		Assert.True(scene.car.gameOverMenu.active);
	}

	[Fact]
	public void FinishCompletesTheLevel(){
		scene.Run(1);
		scene.Hit("finish");

		// loadedLevel is never set and stays 0, hence the key LockedLevel1. The best time is about
		// 1 because Time.time grew by 50 × 0.02 s.
		Assert.Equal(1, PlayerPrefs.GetInt("LockedLevel1"));
		Assert.True(car.levelComplete.active);
		Assert.False(car.pauseButton.active);
		Assert.Equal(0, Time.timeScale);
		Assert.False(car.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1, PlayerPrefs.GetFloat("besttime"), 3);
	}

	[Fact]
	public void BestTimeIsKeptOnlyWhenFaster(){
		PlayerPrefs.SetFloat("besttime", 0.5f);
		scene.Run(1);
		scene.Hit("finish");
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("besttime"));

		// a new run of the level starts its time from 0
		scene = new Scene();
		// Set after the new Scene because NewScene clears all prefs.
		PlayerPrefs.SetFloat("besttime", 5);
		scene.Run(1);
		scene.Hit("finish");
		Assert.Equal(1, PlayerPrefs.GetFloat("besttime"), 3);
	}
}
