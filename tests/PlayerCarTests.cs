using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test builds the example's level and runs it as the host does; the script's statics are set here.
public class PlayerCarTests
{
	Scene scene = new Scene();
	PlayerCar_Script car;
	StringWriter log = new StringWriter();

	public PlayerCarTests(){
		car = scene.car;
		Console.SetError(log);
	}

	[Fact]
	public void StartResetsTheRunAndScalesTheLayout(){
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
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(1500, 200) } };
		scene.Run(0.02f);
		Assert.Equal(200, car.FrontLeftWheel.motorTorque, 3);
	}
}
