/*
 * Drives a player car: touch pedals and steering buttons (or device tilt) set front-wheel motor
 * torque and steer angle, and GUI textures show speed, distance, fuel and throttle. Start resets
 * the shared static flags, reads upgrade levels from PlayerPrefs and turns them into torque,
 * suspension and tyre settings before the first Update. Each Update runs distance, fuel, pickup
 * and drop-off checks, then input, gearing and braking. Trigger and collision callbacks add fuel,
 * coins, torque and checkpoints, or end the run. GameOver and levelcomplete both freeze time, stop
 * the audio and set the shared game-over flag.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerCar_Script : MonoBehaviour
{
	public GUIStyle righttexture;
	public GUIStyle lefttexture;

	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;

	public WheelCollider RearLeftWheel;
	public WheelCollider RearRightWheel;
	
	private Rect btnForwardRect;
	private Rect btnbackword;	

	private Rect rightbutton;
	private Rect leftbutton;

	/// <summary>
	/// Indexed by CurrentGear in Update and ShiftGears, so CurrentGear must stay within this
	/// array's bounds.
	/// </summary>
	public float[] GearRatio;
	public int CurrentGear;
	public float EngineTorque;
	public float BrakeTorgue = 400.0f;
	
	public float MaxEngineRPM = 3000.0f;
	public float MinEngineRPM = 1000.0f; 
	/// <summary>
	/// Average front-wheel rpm multiplied by the current gear ratio, recomputed every Update before
	/// ShiftGears reads it.
	/// </summary>
	private float EngineRPM;
	[System.NonSerialized]	
	public static float xAxis;
	
	public Vector3 dir = Vector3.zero;
	private int AccelerateVal;
	
	/// <summary>
	/// Throttle multiplier for the front-wheel torque: 1.5 forward, -1.5 reverse, 0.005 when the
	/// touch is not held still.
	/// </summary>
	public float value1;
	
	public Vector2 pos = new Vector2(20,40);
	public Vector2 size = new Vector2(128,16);
	
	public GUITexture RacePadal;
	public GUITexture backPadal;
	public Texture2D[] PadalTexture;
	
	public GUITexture petrolBar;
	public GameObject petrolWarnning;
	public AudioClip petrolWarnningSound;
	
	public GUITexture AccrationBar;
	/// <summary>
	/// The throttle bar's empty width, as a negative pixel width; a width of 0 draws it full.
	/// </summary>
	internal float AccrationBarStart = -295.0f;
	
	public bool lifeCheck;
	
	public GameObject gameOverMenu;
	public GameObject pauseButton;
	public GameObject levelComplete;
	
	public int min,min1,sec,sec1;
	[System.NonSerialized]
	public static float timecount;
	public float starttime;
	
	public GameObject hud;
	
	internal int engValue = 4;
	internal int susValue = 8;
	internal int tyrValue = 4;
	internal int feulValue = 1;

	
	public AudioClip skidSound;
	
	public GUIText speedText;
	private int speed;
	
	public bool fuelConsume;
	public float DistanceTravelled = 0.0f;
	public Vector3 lastPosition;
	public GUIText distance;
	
	public GUIText coins;
	public GameObject coinsPrfeb;
	
	[System.NonSerialized]
	public static bool IsBrake ;
	[System.NonSerialized]
	public static bool IsPick ;
	[System.NonSerialized]
	public static int curentCoinsCount;
	
	public GameObject[] prefebsArray;
	private bool createcharacter = false;
	
	internal bool warningSoundReady = true;
	internal int checpointCount = 2;
	
	/// <summary>
	/// Fills the left and right button styles from Resources, so OnGUI has textures for normal,
	/// hover and pressed states.
	/// </summary>
	public void Awake(){
		lefttexture.normal.background = (Texture2D)Resources.Load("Left");
		
		lefttexture.hover.background = (Texture2D)Resources.Load("Left_h");
		lefttexture.active.background = (Texture2D)Resources.Load("Left_h");
		
		righttexture.normal.background = (Texture2D)Resources.Load("Right");
		righttexture.hover.background = (Texture2D)Resources.Load("Right_h");
		righttexture.active.background = (Texture2D)Resources.Load("Right_h");		
		
	}
	
	[System.NonSerialized]
	public static bool playerAds = false;
	[System.NonSerialized]
	public static float besttime;
	
	public void Start(){
		IsBrake = false;
		IsPick=false;
		playerAds=false;
		Sound.is_Sound_On = PlayerPrefs.GetInt("sound")==0;
		// Moving the centre of mass 1.5 down and 0.1 forward makes the car less prone to roll.
		GetComponent<Rigidbody>().centerOfMass = GetComponent<Rigidbody>().centerOfMass + new Vector3(0, -1.5f , 0.1f);
		// Restores normal time, because GameOver and levelcomplete set the time scale to 0.
		Time.timeScale = 1;
		PlayMusic();
		
		AccelerateVal = 40;
		
		curentCoinsCount = 0;
		timecount = 0;
		
		pos = new Vector2(20, 20);
		size = new Vector2(80, 20);
		
		besttime = PlayerPrefs.GetFloat("besttime");
		
		lastPosition=transform.position;
		
		// On an 800-pixel screen the bar starts at -300, which reads as empty.
		AccrationBarStart = Screen.width * -0.375f;
		Rect pixel = AccrationBar.pixelInset;
		pixel.width = AccrationBarStart;
		AccrationBar.pixelInset = pixel;
		
		// Touch rects are built from an 800x480 layout and scaled to the screen; touch positions
		// count up from the bottom, unlike OnGUI rects.
		btnForwardRect = new Rect(GetWidth(700), GetHeight(75), GetWidth(90), GetHeight(100));
	 	btnbackword = new Rect(GetWidth(530), GetHeight(75), GetWidth(90), GetHeight(100));
		
		rightbutton = new Rect(GetWidth(120), GetHeight(10), GetWidth(90), GetHeight(139));
		leftbutton = new Rect(GetWidth(5), GetHeight(10), GetWidth(90), GetHeight(139));
		
		setVahicalPeroperties();
	
	
	}
	
	public void setVahicalPeroperties() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so these reads replace the field
		// defaults with 0 until levels are saved.
		engValue = PlayerPrefs.GetInt("EngValue");
		susValue = PlayerPrefs.GetInt("SusValue");
		tyrValue = PlayerPrefs.GetInt("TyrValue");
		feulValue = PlayerPrefs.GetInt("FeulValue");
		
		// Adds to the current torque, so each call raises it again.
		EngineTorque = EngineTorque + (engValue*50);
		
		// Higher suspension levels lower the spring target: level 8 gives (1 - 0.9) / 10 = 0.01,
		// level 0 gives 0.09.
		float suspVal = ((1 - ((susValue + 1) / 10.0f)) / 10.0f);
		
		JointSpring forwardSpring = FrontLeftWheel.suspensionSpring;
		forwardSpring.targetPosition = suspVal;
		FrontLeftWheel.suspensionSpring = forwardSpring;         
		
		forwardSpring  = FrontRightWheel.suspensionSpring;
		forwardSpring.targetPosition = suspVal;
		FrontRightWheel.suspensionSpring = forwardSpring;
		
		forwardSpring  = RearLeftWheel.suspensionSpring;
		forwardSpring.targetPosition = suspVal;
		RearLeftWheel.suspensionSpring = forwardSpring;
		
		forwardSpring  = RearRightWheel.suspensionSpring;
		forwardSpring.targetPosition = suspVal;
		RearRightWheel.suspensionSpring = forwardSpring;
		
		// Higher tyre levels shrink the extremum slip: level 4 gives 16 - 15 = 1, level 0 gives
		// 13.
		float slipVal = (16 - (tyrValue + 1) * 3);
		
		WheelFrictionCurve forwardFriction = FrontLeftWheel.forwardFriction;
		forwardFriction.extremumSlip = slipVal;
		FrontLeftWheel.forwardFriction = forwardFriction;		
		
		forwardFriction = FrontRightWheel.forwardFriction;
		forwardFriction.extremumSlip = slipVal;
		FrontRightWheel.forwardFriction = forwardFriction;     
		
		forwardFriction = RearLeftWheel.forwardFriction;
		forwardFriction.extremumSlip = slipVal;
		RearLeftWheel.forwardFriction = forwardFriction;
		
		forwardFriction = RearRightWheel.forwardFriction;
		forwardFriction.extremumSlip = slipVal;
		RearRightWheel.forwardFriction = forwardFriction;

		
	}
	
	public void Update(){		
				
		// speed is set in FixedUpdate, so distance grows by one tenth of the displayed speed per
		// second.
		DistanceTravelled += speed* Time.deltaTime/10;
		distance.text = DistanceTravelled.ToString("f0");

		timecount += Time.deltaTime;
		
		GameObject pickPoint = GameObject.Find("pickpoint");
		GameObject dropPoint = GameObject.Find("destinationpoint");
		GameObject hummer = GameObject.Find("Hummer");
		 
		// Pickup fires once, when the object named Hummer is within 1 unit of the pick point on
		// both x and z; it sets the flags that brake the rear wheels below.
		if((hummer.transform.position.x<=pickPoint.transform.position.x+1)
		&&(hummer.transform.position.x>=pickPoint.transform.position.x-1)
		&&(hummer.transform.position.z<=pickPoint.transform.position.z+1)
		&&(hummer.transform.position.z>=pickPoint.transform.position.z-1)&&!IsPick)
		{
			print("Hummer: "+hummer.transform.position.x);
			print("PickPoiont: "+pickPoint.transform.position.x);
			print("is true");
	     	IsBrake=true;
	     	IsPick = true;
		}		
		
		// Drop-off uses a wider 1.5-unit box, needs every passenger picked up, and runs once
		// because createcharacter latches.
		if((hummer.transform.position.x<=dropPoint.transform.position.x+1.5f)
		&&(hummer.transform.position.x>=dropPoint.transform.position.x-1.5f)
		&&(hummer.transform.position.z<=dropPoint.transform.position.z+1.5f)
		&&(hummer.transform.position.z>=dropPoint.transform.position.z-1.5f)&&!createcharacter && passenger_script.allpickup)
		{
		
			createcharacter=true;
			IsBrake=true;
			
			for(int i = 0; i <prefebsArray.Length; i++)
			{
				Instantiate(prefebsArray[i],transform.position, Quaternion.identity);
				print("Walking to Platform...................");
			}
			
			// The three-second delay lets the spawned prefabs appear before levelcomplete freezes
			// time.
			Invoke("levelcomplete", 3);
		}
		
		if(fuelConsume){
			
			// The fuel bar drains from width 0 (full) toward -Screen.width / 5 (empty).
			if(petrolBar.pixelInset.width > -Screen.width / 5){
				// The drain scales with speed and falls as the fuel level rises: level 1 divides
				// by 20, so 30 mph for 0.02 s on a 960-pixel screen removes 0.06 pixels.
				float fuelConsumption = petrolBar.pixelInset.width - (speed * Time.deltaTime * Screen.width/480) / (12 + ((feulValue+1) * 4));
				Rect pixel = petrolBar.pixelInset;
				pixel.width = fuelConsumption;
				petrolBar.pixelInset = pixel;
				
				// The warning is on only inside two narrow width bands and off elsewhere, so it
				// blinks on twice as fuel runs down; on an 800-pixel screen the bands are about
				// -110 to -111.2 and -104 to -105.2.
				if(petrolBar.pixelInset.width <  -Screen.width * 0.1375f && petrolBar.pixelInset.width > -Screen.width * 0.139f){
			   	   	petrolWarnning.active = true;
			   	}
				else if(petrolBar.pixelInset.width <  -Screen.width * 0.13f && petrolBar.pixelInset.width > -Screen.width * 0.1315f){
			   	   	petrolWarnning.active = true;
			   	}
			   	else{
			   		petrolWarnning.active = false;
			   	}
			}
			else{
				print("Torque reducing................................................................");
				// With an empty tank, torque bleeds away at 80 per second until GameOver.
				EngineTorque -=  (Time.deltaTime*80);
				if(EngineTorque <=0){
					GameOver();
				}
			}
		   	// warningSoundReady lets the warning sound play once each time the warning turns on. It is
		   	// re-armed only after the warning goes off.
		   	if(petrolWarnning.active == true && warningSoundReady == true && Sound.is_Sound_On){
	   			GetComponent<AudioSource>().pitch = 1;
			   	GetComponent<AudioSource>().PlayOneShot(petrolWarnningSound);
			   	warningSoundReady =false;
			}
			// Re-arms the sound only once the warning has gone off again.
			warningSoundReady = !petrolWarnning.active;	
			
		}
		
		if(Input.touchCount > 0){
			
			foreach(Touch touch in Input.touches){
		
				// A stationary touch outside both pedal rects leaves value1 as it was.
				if(touch.phase==TouchPhase.Stationary){
				
					if(btnbackword.Contains(touch.position)){
						value1 = -1.5f;
						if(pauseButton.active == true){
							RacePadal.texture = PadalTexture[0];
							backPadal.texture = PadalTexture[1];
						}
					}
					else if(btnForwardRect.Contains(touch.position)){
						value1 = 1.5f;
						if(pauseButton.active == true){
							RacePadal.texture = PadalTexture[1];
							backPadal.texture = PadalTexture[0];
						}
					}
				}
				else{
					// Any touch that is moving, beginning or ending releases the throttle and
					// resets both pedal textures.
					value1 = 0.005f;
			   		RacePadal.texture = PadalTexture[0];
			   		backPadal.texture = PadalTexture[0];
				}	
		
				// xAxis resets to 0 only when a stationary touch misses both steering rects; a
				// moving touch keeps the last steering.
				if(touch.phase==TouchPhase.Stationary){
					if(rightbutton.Contains(touch.position))
		  				xAxis = 1;
		  			else if(leftbutton.Contains(touch.position))
		  	  			xAxis = -1;
		  			else
		  				xAxis = 0;
		   		}
				
				// Torque is set once per touch, so with several touches the last one in the list
				// decides. With no touches the last torque stays applied.
				FrontLeftWheel.motorTorque = ((EngineTorque/GearRatio[CurrentGear])*value1) ;
				FrontRightWheel.motorTorque = ((EngineTorque/GearRatio[CurrentGear])*value1) ;
			}
		}
		
		 // Drag rises with speed: 25 m/s gives 0.1.
		 GetComponent<Rigidbody>().drag=GetComponent<Rigidbody>().velocity.magnitude/250;
		
		EngineRPM = ((FrontLeftWheel.rpm + FrontRightWheel.rpm)/2) * GearRatio[CurrentGear];
		ShiftGears();
		
		// Pitch sits at 0.35 when idle and rises with rpm, capped at 1 below.
		GetComponent<AudioSource>().pitch = Mathf.Abs(EngineRPM / MaxEngineRPM) + 0.35f;
		// set the maximum pitch to 1
		if (GetComponent<AudioSource>().pitch > 1){
			GetComponent<AudioSource>().pitch = 1;   
		}

		if ( ( FrontRightWheel.motorTorque < 0) ) {
	    	Rect pixel = AccrationBar.pixelInset;
	    	// Reverse torque is negative, so the scale is flipped and the bar fills either way; on
	    	// an 800-pixel screen, 100 torque gives -300 + 160 = -140, and the result is clamped
	    	// at 0 (full).
	    	pixel.width = ((AccrationBarStart+ (FrontRightWheel.motorTorque * (Screen.width * -0.002f))<=0)?(AccrationBarStart + (FrontRightWheel.motorTorque * (Screen.width * -0.002f))):0);
		    AccrationBar.pixelInset = pixel;
		}
		else{
			Rect pixel = AccrationBar.pixelInset;
			pixel.width = ((AccrationBarStart + (FrontRightWheel.motorTorque * (Screen.width * 0.002f))<=0)?(AccrationBarStart + (FrontRightWheel.motorTorque * (Screen.width * 0.002f))):0);
		    AccrationBar.pixelInset = pixel;
		    
		}
				
		// Rear brakes hold only after the pickup has set both flags.
		if(IsBrake == true && IsPick == true){
			RearRightWheel.brakeTorque = 1000;
			RearLeftWheel.brakeTorque = 1000;
			SkiddingScript.skidAt = 0;
		}
		else{
			RearRightWheel.brakeTorque = 0;
			RearLeftWheel.brakeTorque = 0;
			SkiddingScript.skidAt = 1;
		}

        
        // With AccelerateVal at 40, the tilt steer angle below works out to 800 * tilt *
        // deltaTime: a tilt of 0.5 at 0.02 s gives 8 degrees.
        dir.x =  Input.acceleration.x * AccelerateVal * Time.deltaTime/2;
        
        // Setting 1 steers with the touch buttons at plus or minus 10 degrees; setting 0 uses
        // device tilt.
        if(PlayerPrefs.GetInt("steering") == 1){
        	 print("steering");
	        FrontLeftWheel.steerAngle = 10 *xAxis;
    		FrontRightWheel.steerAngle = 10 *xAxis;
    	}
    	
    	if(PlayerPrefs.GetInt("steering") == 0){
    		print("titled");
	        FrontLeftWheel.steerAngle = AccelerateVal * dir.x;
    		FrontRightWheel.steerAngle = AccelerateVal * dir.x;
    	}
        
	
	}
	
 	public void FixedUpdate() {
		
		// 2.237 converts metres per second to miles per hour, truncated to an integer.
		speed = (int)(GetComponent<Rigidbody>().velocity.magnitude * 2.237f);
		speedText.text = speed.ToString();
		
    }
	
 	/// <summary>
 	/// When rpm reaches the maximum, picks the lowest-index gear whose ratio keeps the front-left
 	/// wheel under the maximum. When rpm drops to the minimum, picks the highest-index gear that
 	/// keeps it over the minimum. If no gear fits, the current gear stays.
 	/// </summary>
 	public void ShiftGears() {
		int AppropriateGear;
		if (EngineRPM >= MaxEngineRPM){
			AppropriateGear = CurrentGear;
			for (int i = 0; i < GearRatio.Length; i ++) {
				if (FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM){
					AppropriateGear = i;
					break;
				}
			} 
			
			CurrentGear = AppropriateGear;
		}
		if (EngineRPM <= MinEngineRPM){
			AppropriateGear = CurrentGear;
			for (int j = GearRatio.Length-1; j >= 0;  j --) {
				if (FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM ){
					AppropriateGear = j;
					break;
				}
			} 
			
			CurrentGear = AppropriateGear;
		}
	}
	
	public void GameOver() {
		// Replaces the coin count with the distance travelled.
		curentCoinsCount = (int)DistanceTravelled;
		gameOverMenu.active = true;
		pauseButton.active = false;
		Time.timeScale = 0;
		SkiddingScript.skidAt = 0;
		StopMusic();
		_Juzoback.At_Game_Over=true;
		
		
	}
	
	public void OnGUI(){
		// These buttons only draw the arrows; steering comes from the touch rects in Update.
		if(PlayerPrefs.GetInt("steering")==1){
			print("steering working");
			if(GUI.Button( new Rect(GetWidth(120), GetHeight(380), GetWidth(60), GetHeight(50)),string.Empty ,  righttexture  )){
			
			}
		
			if(GUI.Button( new Rect(GetWidth(5), GetHeight(380), GetWidth(60), GetHeight(50)),string.Empty ,  lefttexture  )){
				
			}
				
		}
	}
	
	/// <summary>
	/// Unity runs this as a coroutine; hitting an object tagged trafic ends the game two seconds
	/// later.
	/// </summary>
	public IEnumerator OnCollisionEnter(Collision collision) {
		if(collision.collider.tag == "trafic"){
			yield return new WaitForSeconds(2);
			GameOver();
		}	
	}
	
	public IEnumerator OnTriggerEnter(Collider col) {
		
		// Checked apart from the chain below, so a Torque trigger can also match one of the later
		// tags.
		if(col.transform.tag == "Torque"){
			print("Hit Speed Collider............");
			EngineTorque += 500;
		}
		
		
		if ( col.transform.tag == "gameOver" )
		{
			yield return new WaitForSeconds(3);
			GameOver();

		}		
		else if ( col.transform.tag == "finish" ){
			levelcomplete();
		}
		
		else if ( col.transform.tag == "petrol" ) {
			
			// Width 0 is a full tank. Torque is reset rather than added to, so it also recovers
			// torque lost while the tank was empty.
			Rect pixel = petrolBar.pixelInset;
			pixel.width = 0;
			petrolBar.pixelInset = pixel;
			EngineTorque = 500 + (engValue*50);
			Destroy(col.gameObject);

		}
		
		else if ( col.transform.tag == "Petrolchek" ) {
			
			Rect pixel = petrolBar.pixelInset;
			pixel.width = 0;
			petrolBar.pixelInset = pixel;	
			EngineTorque = 1000 + (engValue*50);
			Destroy(col.gameObject);
				
		}
		
		else if(col.transform.tag == "c50"){
			curentCoinsCount += 50;
			coins.text = curentCoinsCount.ToString();
			Destroy(col.gameObject);
		}
		
		else if(col.transform.tag == "c100"){
			curentCoinsCount += 100;
			coins.text = curentCoinsCount.ToString();
			Destroy(col.gameObject);
		}	
		
		else if(col.transform.tag == "c500"){
			curentCoinsCount += 500;
			coins.text = curentCoinsCount.ToString();
			Destroy(col.gameObject);
		}
		
		else if(col.transform.tag == "Checkpoint" && col.transform.name == "Cube"+checpointCount){
			checpointCount = checpointCount + 2;
			Debug.Log("cube"+checpointCount);
			GameObject nextCheckpoint =  GameObject.Find("Cube"+checpointCount);
			Instantiate(coinsPrfeb, nextCheckpoint.transform.position , Quaternion.identity);
			Destroy(col.gameObject);
		}
			
	}
	
	public void levelcomplete() {
		
		// Unlocks the next level by index: finishing level 3 stores 4 under LockedLevel4.
		PlayerPrefs.SetInt("LockedLevel"+ (Application.loadedLevel+1), (Application.loadedLevel+1));
		
		print(PlayerPrefs.GetInt("LockedLevel"));
		
		PlayerPrefs.Save();
		
		levelComplete.active = true;
		pauseButton.active = false;
		curentCoinsCount = (int)DistanceTravelled;
		Time.timeScale = 0;
		StopMusic();
		
		SkiddingScript.skidAt = 0;
		
		besttime = PlayerPrefs.GetFloat("besttime");
		
		_Juzoback.At_Game_Over=true;
		
		// A stored best time of 0 means none yet, since GetFloat returns 0 for a missing key.
		if(besttime == 0)
		{
			besttime = timecount;
			PlayerPrefs.SetFloat("besttime", besttime);
		}
		else if(timecount < besttime)
		{	
			besttime = timecount;
			PlayerPrefs.SetFloat("besttime", besttime);
		}
	}
	
	
	public void PlayMusic() {
      if (Sound.is_Sound_On){
       	GetComponent<AudioSource>().Play();
      }
    }
    
    public void StopMusic() {
       GetComponent<AudioSource>().Stop();
    }
    
    /// <summary>
    /// Scales a y value from a 480-pixel-high layout: on a 960-pixel-high screen, 75 becomes 150.
    /// </summary>
    public int GetHeight(float value)
	{
		float a =  (value*100/480);
		return (int)(Screen.height*(a)/100);
	}

	/// <summary>
	/// Scales an x value from an 800-pixel-wide layout: on a 1600-pixel-wide screen, 700 becomes
	/// 1400.
	/// </summary>
	public int GetWidth(float value)
	{
		float a =  (value*100/800);
		return (int)(Screen.width*(a)/100);
	}
	
}
