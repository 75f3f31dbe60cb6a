/*
 * Builds one level at start, then reads standard input one line at a time. Each line's first word
 * picks a command that sets input, prefs, car state or triggers on that level, or runs frames and
 * prints the status line.
 */
using System;
using UnityEngine;

// Does the engine's part for the car script: builds the level, reads one command a line, runs frames.
Scene scene = new Scene();
string line;
while((line = Console.ReadLine()) != null){
	string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if(w.Length == 0)
		continue;
	// A bad number, unknown phase or missing word throws, and the line is echoed as unreadable
	// instead of ending the loop.
	try {
		switch(w[0]){
			case "screen":
				Screen.width = int.Parse(w[1]);
				Screen.height = int.Parse(w[2]);
				break;
			case "pref":
				// A value with a dot is stored as a float and one without as an int, so "pref
				// besttime 42.5" sets a float and "pref EngValue 2" an int.
				if(w[2].Contains('.'))
					PlayerPrefs.SetFloat(w[1], float.Parse(w[2]));
				else
					PlayerPrefs.SetInt(w[1], int.Parse(w[2]));
				break;
			case "touch":
				// Each touch takes three words (phase, x, y); a trailing partial group is dropped,
				// so seven words give two touches.
				Touch[] touches = new Touch[(w.Length - 1) / 3];
				for(int i = 0; i < touches.Length; i++)
					touches[i] = new Touch { phase = Enum.Parse<TouchPhase>(w[1 + i * 3]), position = new Vector2(float.Parse(w[2 + i * 3]), float.Parse(w[3 + i * 3])) };
				Input.touches = touches;
				break;
			case "tilt":
				Input.acceleration = new Vector3(float.Parse(w[1]), 0, 0);
				break;
			case "speed":
				scene.car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, float.Parse(w[1]));
				break;
			case "rpm":
				foreach(WheelCollider wheel in new[] { scene.car.FrontLeftWheel, scene.car.FrontRightWheel, scene.car.RearLeftWheel, scene.car.RearRightWheel })
					wheel.rpm = float.Parse(w[1]);
				break;
			case "move":
				scene.car.transform.position = new Vector3(float.Parse(w[1]), 0, float.Parse(w[2]));
				break;
			case "hit":
				scene.Hit(w[1], w.Length > 2 ? w[2] : null);
				break;
			case "crash":
				scene.Crash(w[1]);
				break;
			case "run":
				scene.Run(float.Parse(w[1]));
				Console.WriteLine(scene.Status());
				break;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				break;
		}
	}
	catch(Exception){
		Console.WriteLine("cannot read: " + line);
	}
}
