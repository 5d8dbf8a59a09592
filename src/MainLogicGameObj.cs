/*
 * Runs the game state shared through the static _gameStat, with menu, race, win and lose screens.
 * The menu collects gyro, camera, time-limit and lap settings, then starts a race through
 * InterfaceScoreService. While the race is going, Update reads keyboard, touch and gyro input and
 * drives CarScript.instance. InterfaceScoreService calls Win or Lose to switch to a result screen,
 * and that screen reloads scene 0. Each frame the static CameraView decides which of three cameras
 * is active.
 */
using UnityEngine;

public class MainLogicGameObj : MonoBehaviour{
    public static MainLogicGameObj instance;
	/// <summary>
	/// Static so CarScript and InterfaceScoreService read it directly; it is reset to starting in
	/// Start and on leaving a result screen.
	/// </summary>
	public static GameStats _gameStat;
	
	public Texture leftText;
	public Texture rightText;
	public Texture fwdText;
	public Texture backText;
	
	public GameObject FollowCam;
	public GameObject FixedCam;
	public GameObject CinemaCam;
	
	/// <summary>
	/// Device attitude captured when Start is pressed; later gyro readings are measured relative to
	/// it.
	/// </summary>
	public Quaternion _zeroDeviceRotation=Quaternion.identity;
	private Quaternion _GyroRotation;
	public float GyroX;
	/// <summary>
	/// Smoothed roll in -90..90 degrees; it steers the car and is read by the cameras to roll the
	/// view.
	/// </summary>
	public float GyroZ;
	
	private int Lap;
	
	
	private float[]LapsTime;
	
	public static int CameraView=1;
	//1-FollowCam, 2-FixedCam, 3-CinemaCam
	
	public void Awake()
	{
		instance=this;
	}
	
	// Use this for initialization
	void Start () {
		Input.gyro.enabled = false;
		_gameStat=GameStats.starting;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		FollowCam=GameObject.Find("Main Camera");
		FixedCam=GameObject.Find("Fixed Camera");
		CinemaCam=GameObject.Find("Cinema Camera");
		CameraView=1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape is ignored while the banner is open. Otherwise it quits from the menu, or returns
		// to the menu from any other state.
		if (Input.GetKeyDown(KeyCode.Escape) && (!OSHookBridge.GetBannerIsOpen())) {
			if (_gameStat == GameStats.starting) {
				OSHookBridge.Quit();
			} else {
				_gameStat=GameStats.starting;
			}
		}  
		// Exactly one camera is active for the values 1, 2 and 3; any other value leaves the
		// previous activation unchanged.
		if(CameraView==1)
		{
			FixedCam.SetActive(false);
			FollowCam.SetActive(true);
			CinemaCam.SetActive(false);
		}
		if(CameraView==2)
		{
			FixedCam.SetActive(true);
			FollowCam.SetActive(false);
			CinemaCam.SetActive(false);
		}
		if(CameraView==3)
		{
			FixedCam.SetActive(false);
			FollowCam.SetActive(false);
			CinemaCam.SetActive(true);
		}
		
			if(_gameStat==GameStats.going)
			{
			// GyroServe runs after OnGame, so a gyro steer request replaces the keyboard or touch
			// target on the same frame.
			OnGame();
			GyroServe();	
			}
	}
	
	private void GyroServe()
	{
		// Slerp by 0.2 each frame smooths sensor noise, at a speed that depends on frame rate.
		_GyroRotation=Quaternion.Slerp(_GyroRotation,Quaternion.Inverse(_zeroDeviceRotation)*Input.gyro.attitude,0.2f);
		
		// asin(sin(a)) folds Euler angles from 0..360 into -90..90, so 350 becomes -10 and 170
		// becomes 10.
		GyroX=Mathf.Asin(Mathf.Sin(Mathf.Deg2Rad*_GyroRotation.eulerAngles.x))*Mathf.Rad2Deg;
		GyroZ=Mathf.Asin(Mathf.Sin(Mathf.Deg2Rad*_GyroRotation.eulerAngles.z))*Mathf.Rad2Deg;
			
			if(_gameStat==GameStats.going){
			
			// Tilting one way past 10 degrees gives Vector3.back and tilting the other way past 20
			// gives forward; the thresholds differ.
			if(GyroX>10f)CarScript.instance.accelerate(Vector3.back);
			if(GyroX<-20f)CarScript.instance.accelerate(Vector3.back*(-1));
			
			// A 5 degree dead zone ignores small tilts. Larger rolls are clamped to MaxSteerAngle,
			// which also limits the GyroZ value the cameras read.
			if(Mathf.Abs(GyroZ)>5f){
				GyroZ=Mathf.Abs(GyroZ)>CarScript.instance.MaxSteerAngle? CarScript.instance.MaxSteerAngle*Mathf.Sign(GyroZ): GyroZ;
				CarScript.instance.WheelTurnFlag=true;
				CarScript.instance.WheelSteerToAngle(GyroZ*(-1f));
				}
			}
	}
	
	private void OnGame()
	{
		int scrwidth=Screen.width;
		int scrheight=Screen.height;
		
		// Cleared before input so only a control held this frame keeps the wheels turned; a later
		// set of the flag wins.
		CarScript.instance.WheelTurnFlag=false;
			if (Input.GetKey(KeyCode.W)) CarScript.instance.accelerate(Vector3.forward);
			if (Input.GetKey(KeyCode.S)) CarScript.instance.accelerate(Vector3.back);

			if (Input.GetKey(KeyCode.D)) {CarScript.instance.WheelTurnFlag=true;
				CarScript.instance.WheelSteerToAngle(CarScript.instance.MaxSteerAngle);}
			// A and D both held leaves the target at -MaxSteerAngle, because this check runs last.
			if (Input.GetKey(KeyCode.A)) {CarScript.instance.WheelTurnFlag=true;
				CarScript.instance.WheelSteerToAngle((-1f)*CarScript.instance.MaxSteerAngle);}
				
			if(Input.touchCount>0 && _gameStat==GameStats.going && !Input.gyro.enabled)
			{
			foreach(Touch _touch in Input.touches)
			{
			// These rectangles must match the arrow textures drawn in OnGUI.
			Rect _fwdRect=new Rect(scrwidth*0.8f,scrheight*0.5f,scrwidth*0.2f,scrheight*0.2f);
			Rect _backRect=new Rect(scrwidth*0.8f,scrheight*0.75f,scrwidth*0.2f,scrheight*0.2f);
			Rect _rightRect=new Rect(scrwidth*0.27f,scrheight*0.75f,scrwidth*0.15f,scrheight*0.2f);
			Rect _leftRect=new Rect(scrwidth*0.07f,scrheight*0.75f,scrwidth*0.15f,scrheight*0.2f);
			// Touch positions start at the bottom left and GUI rectangles at the top left, so y is
			// flipped before testing.
			Vector2 _tpos=new Vector2(_touch.position.x,scrheight-_touch.position.y);
			
			if (_fwdRect.Contains(_tpos)) CarScript.instance.accelerate(Vector3.forward);
			if (_backRect.Contains(_tpos)) CarScript.instance.accelerate(Vector3.back);
			
			
			if (_rightRect.Contains(_tpos)) {CarScript.instance.WheelTurnFlag=true;
				CarScript.instance.WheelSteerToAngle(CarScript.instance.MaxSteerAngle);}
			if (_leftRect.Contains(_tpos)) {CarScript.instance.WheelTurnFlag=true;
				CarScript.instance.WheelSteerToAngle((-1f)*CarScript.instance.MaxSteerAngle);}
			}
			}
	}
	
	void OnGUI () 
	{
		int scrwidth=Screen.width;
		int scrheight=Screen.height;
		
		GUI.skin.button.fontSize=(Screen.width/450)*20;
		GUI.skin.textField.fontSize=(Screen.width/450)*20;
		GUI.skin.textField.alignment=TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize=(Screen.width/450)*20;
		
		if(_gameStat==GameStats.starting)
		{
		if(GUI.Button(new Rect(scrwidth*0.07f,scrheight*0.1f,scrwidth*0.4f,scrheight*0.15f),"Gyro: "+Input.gyro.enabled))
			{
				Input.gyro.enabled=!Input.gyro.enabled;
			}
		if(GUI.Button(new Rect(scrwidth*0.57f,scrheight*0.1f,scrwidth*0.4f,scrheight*0.15f),"Camera "+ (CameraView==1?"following":"fixed")))
			{
				CameraView=CameraView==1?2:1;
			}
		// Start is refused while the time limit is 0 or less, which is the value an empty or
		// unparsable field produces.
		if(GUI.Button(new Rect(scrwidth*0.07f,scrheight*0.6f,scrwidth*0.4f,scrheight*0.15f),"Start")&&InterfaceScoreService.instance.MaxRaceTime>0)
			{
				_zeroDeviceRotation=Input.gyro.attitude;
				// Gyro steering gets a much faster wheel turn rate, so tilts apply almost at once.
				CarScript.instance.SteerAngleRotateSpeed=Input.gyro.enabled?5000:360;
				_gameStat=GameStats.going;
    			InterfaceScoreService.instance.StartRace();
    			}
		if(GUI.Button(new Rect(scrwidth*0.07f,scrheight*0.8f,scrwidth*0.4f,scrheight*0.15f),"Bye.."))
			{
				Application.Quit();
			}
		GUI.Label(new Rect(scrwidth*0.07f,scrheight*0.3f,scrwidth*0.4f,scrheight*0.15f),"Time limit (sec):");
		string _limitmaxtime=InterfaceScoreService.instance.MaxRaceTime.ToString();
		_limitmaxtime=GUI.TextField(new Rect(scrwidth*0.07f,scrheight*0.4f,scrwidth*0.4f,scrheight*0.12f),_limitmaxtime);
		// TryParse writes 0 on a failed parse, so editing the field through an empty state resets
		// the limit to 0 until a number is typed.
		float.TryParse(_limitmaxtime, out InterfaceScoreService.instance.MaxRaceTime);
        GUI.Label(new Rect(scrwidth * 0.6f, scrheight * 0.3f, scrwidth * 0.4f, scrheight * 0.15f), "Laps count:");
        string _max_laps = InterfaceScoreService.instance.MaxLaps.ToString();
        _max_laps = GUI.TextField(new Rect(scrwidth * 0.6f, scrheight * 0.4f, scrwidth * 0.4f, scrheight * 0.12f), _max_laps);
        // A failed parse sets MaxLaps to 0 in the same way; StartRace clamps negative values.
        int.TryParse(_max_laps, out InterfaceScoreService.instance.MaxLaps);
		}
		
		if(_gameStat==GameStats.going && !Input.gyro.enabled)
		{
		GUI.DrawTexture(new Rect(scrwidth*0.8f,scrheight*0.5f,scrwidth*0.2f,scrheight*0.2f),fwdText,ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(scrwidth*0.8f,scrheight*0.75f,scrwidth*0.2f,scrheight*0.2f),backText,ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(scrwidth*0.27f,scrheight*0.75f,scrwidth*0.15f,scrheight*0.2f),rightText,ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(scrwidth*0.07f,scrheight*0.75f,scrwidth*0.15f,scrheight*0.2f),leftText,ScaleMode.ScaleToFit);
		}
		
		if(_gameStat==GameStats.win)
			{
			WinGuiShow();
			}
		if(_gameStat==GameStats.lose)
			{
		    LoseGuiShow();		
			}
	}
	
	private void WinGuiShow()
	{
			int scrwidth=Screen.width;
			int scrheight=Screen.height;
			
			GUI.skin.button.fontSize=(Screen.width/450)*20;
			GUI.skin.textField.fontSize=(Screen.width/450)*20;
			// The result box uses top-left text while the menu uses centered text fields; the skin
			// settings are shared, so each screen sets its own.
			GUI.skin.textField.alignment=TextAnchor.UpperLeft;
			GUI.skin.label.fontSize=(Screen.width/450)*20;
			GUI.skin.box.fontSize=(Screen.width/450)*20;
			GUI.skin.box.alignment=TextAnchor.UpperLeft;
			
			string _text="You Win!\nResults:\n";
			// Lap is the count of completed laps, so only filled LapsTime slots are listed.
			for(int i=0;i<Lap;i++)
			{
			_text+="Lap "+(i+1).ToString()+": "+LapsTime[i].ToString()+"\n";
			}
			
			GUI.Box(new Rect(scrwidth*0.2f,scrheight*0.1f,scrwidth*0.6f,scrheight*0.6f),_text);
			if(GUI.Button(new Rect(scrwidth*0.3f,scrheight*0.8f,scrwidth*0.4f,scrheight*0.1f),"Main menu"))
			{
				_gameStat=GameStats.starting;
				// Reloading scene 0 rebuilds all objects, but the static _gameStat needs the reset
				// above since a reload does not clear it.
				Application.LoadLevel(0);
			}
	}
			
	private void LoseGuiShow()
	{
			int scrwidth=Screen.width;
			int scrheight=Screen.height;
			
			GUI.skin.button.fontSize=(Screen.width/450)*20;
			GUI.skin.textField.fontSize=(Screen.width/450)*20;
			GUI.skin.textField.alignment=TextAnchor.UpperLeft;
			GUI.skin.label.fontSize=(Screen.width/450)*20;
			GUI.skin.box.fontSize=(Screen.width/450)*20;
			GUI.skin.box.alignment=TextAnchor.UpperLeft;
			string _text="You Lose!\nResults:\n";
			for(int i=0;i<Lap;i++)
			{
			_text+="Lap "+(i+1).ToString()+": "+LapsTime[i].ToString()+"\n";
			}
			
			GUI.Box(new Rect(scrwidth*0.2f,scrheight*0.1f,scrwidth*0.6f,scrheight*0.6f),_text);
			if(GUI.Button(new Rect(scrwidth*0.3f,scrheight*0.8f,scrwidth*0.4f,scrheight*0.1f),"Main menu"))
			{
				_gameStat=GameStats.starting;
				Application.LoadLevel(0);
			}
	}
	
	public void Win(int _lap, float[] _lapTime)
	{
	_gameStat=GameStats.win; Lap=_lap; LapsTime=_lapTime;
	CameraView=3;
	}
	
	public void Lose(int _lap, float[] _lapTime)
	{
	// The service passes its current Lap, which includes the lap in progress, so 1 is subtracted
	// to list completed laps only.
	_gameStat=GameStats.lose; Lap=_lap-1; LapsTime=_lapTime;
	
	GameObject _go=GameObject.Find("CarObj");
	// The cinema camera is placed 4 units above the car when an object named "CarObj" exists.
	if(_go!=null)CinemaCam.transform.position=_go.transform.position+Vector3.up*4f;
	
	CameraView=3;
	}
}
