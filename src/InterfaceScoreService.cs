/*
 * Times the race and counts laps from checkpoint events that CarScript reports. StartRace, called
 * from the main menu, resets the counters. Update advances the clocks and, while the race is
 * going, hands lap count and lap times to MainLogicGameObj as a win or a loss. OnGUI draws the
 * lap, time left, per-lap times and a checkpoint message each frame.
 */
using UnityEngine;

public class InterfaceScoreService : MonoBehaviour {
	
	public int MaxLaps = 3;
	public float RaceLapTime;
	public float MaxRaceTime;
	public float FullTime;
	private int Lap;
	/// <summary>
	/// Has one slot per lap plus one; OnGUI writes the running lap time into slot Lap-1.
	/// </summary>
	private float[]LapsTime;
	public int NextWpoint;
	public static InterfaceScoreService instance;

	public GUIStyle MessageGstyleLeft;
	public GUIStyle MessageGstyleRight;
	public GUIStyle MessageGstyleCenter;
	
	/// <summary>
	/// Vertical placement of the checkpoint message as a fraction of screen height; -1.5 starts it
	/// above the screen.
	/// </summary>
	public float AniKMsg=0f;
	private string msgWpEvents="none";
	private WayPointEvents WaypointEvent;
	
    public void Awake()
    {
        instance = this;
    }
    
    void Start ()
    {
        AniKMsg = -1.5f;
        // Integer division steps the font size: width 1080 gives 2*30 = 60, while any width below
        // 450 gives 0.
        MessageGstyleLeft.fontSize = (Screen.width / 450) * 30;
        MessageGstyleRight.fontSize = (Screen.width / 450) * 30;
        MessageGstyleCenter.fontSize = (Screen.width / 450) * 45;
        MaxRaceTime = 120f;
        LapsTime = new float[MaxLaps + 1];
    }
    
    void Update()
    {
        RaceLapTime += Time.deltaTime;
        FullTime += Time.deltaTime;
        if (MainLogicGameObj._gameStat == GameStats.going)
        {
            // After the last lap's finish Lap is MaxLaps+1 (3 laps: Lap 4), so Lap-1 completed
            // laps are reported.
            if (Lap > MaxLaps) Win(Lap - 1, LapsTime);
            if (FullTime > MaxRaceTime) Lose(Lap, LapsTime);
        }

    }
	
	public void EnteredCheckPoint(string _name)
	{
	// Checkpoints count only in the order 1, 2, 3, Finish. A repeated or out-of-order trigger is
	// ignored because NextWpoint no longer matches.
	switch (_name)
		{
		case "1":
			if(NextWpoint==1){NextWpoint++; WaypointEvent=WayPointEvents.NextPoint;Debug.Log("checkpoint"+_name); }
			break;
		case "2":
			if(NextWpoint==2){NextWpoint++; WaypointEvent=WayPointEvents.NextPoint;}
			break;
		case "3":
			if(NextWpoint==3){NextWpoint++; WaypointEvent=WayPointEvents.NextPoint;}
			break;
		case "Finish":
			if(NextWpoint==4){Lap++;NextWpoint=1;WaypointEvent=WayPointEvents.NextLap;RaceLapTime=0f;}
			break;
		default:
			break;
		}
	}
	
	void OnGUI () 
	{
		int scrwidth=Screen.width;
		int scrheight=Screen.height;
		
		if(MainLogicGameObj._gameStat==GameStats.going)
		{
		GUI.Label(new Rect(scrwidth*0.07f,scrheight*0.05f,scrwidth*0.4f,scrheight*0.15f),"Lap: "+Lap+"/"+MaxLaps,MessageGstyleLeft);
		// Multiplying by 10 and dividing by 10 cancel, so the remaining time shows in whole
		// seconds.
		string _laptimings="Time left: "+(Mathf.RoundToInt(10*(MaxRaceTime-(FullTime))/10f)).ToString()+"\n";
		LapsTime[Lap-1]=RaceLapTime;
		for (int i=0;i<Lap;++i)
		{
			// Rounded to one decimal: 12.345 becomes 123 and then 12.3.
			_laptimings+=(i+1).ToString()+": "+(Mathf.RoundToInt(10*LapsTime[i])/10f).ToString()+"\n";
		}
		GUI.Label(new Rect(scrwidth*0.53f,scrheight*0.05f,scrwidth*0.4f,scrheight*0.15f),_laptimings,MessageGstyleRight);
		
		// Each event is consumed once: the message text is set, the animation plays, and the event
		// returns to none.
		if(WaypointEvent!=WayPointEvents.none)
		{msgWpEvents=WaypointEvent==WayPointEvents.NextLap?"Next Lap":"Checkpoint";
		animation.Play();
		WaypointEvent=WayPointEvents.none;
		}
		GUI.Label(new Rect(scrwidth*0.3f,scrheight*AniKMsg,scrwidth*0.4f,scrheight*0.15f),msgWpEvents,MessageGstyleCenter);
		}		
	}
	
	public void StartRace()
	{
	Lap=1;NextWpoint=1;RaceLapTime=0f;FullTime=0f;
	// MaxLaps comes from a menu text field, so a negative entry is clamped to 0 before sizing the
	// array.
	LapsTime=new float[Mathf.Max(MaxLaps,0)+1];
	}
	
	private void Win(int _lap, float[] _lapTime)
	{
	MainLogicGameObj.instance.Win(_lap,_lapTime);
	}
	
	private void Lose(int _lap, float[] _lapTime)
	{
	MainLogicGameObj.instance.Lose(_lap,_lapTime);
	}
}
