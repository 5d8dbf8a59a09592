/*
 * Drives a rigidbody car from inputs that other scripts send each frame. Update-time callers call
 * accelerate and WheelSteerToAngle and set WheelTurnFlag. LateUpdate then eases SteerAngle toward
 * the requested angle, or back to 0 when no turn was requested. FixedUpdate turns the front
 * wheels, sets drag by surface and applies steering torque and sideways drag. Collision and
 * trigger callbacks keep the OnRoadStay and OnTerrainStay flags that gate all driving forces, and
 * they pass checkpoint triggers to InterfaceScoreService.
 */
using UnityEngine;

public class CarScript : MonoBehaviour 
{
	/// <summary>
	/// Set by the "Trace1" trigger; together with OnTerrainStay it decides whether the car counts
	/// as grounded.
	/// </summary>
	public bool OnRoadStay=false;
	public bool OnTerrainStay=false;
	
	/// <summary>
	/// Multiplies the sideways velocity, so a negative value pushes against sliding.
	/// </summary>
	private float SideDragVal=-6.5f;
	
	/// <summary>
	/// The last instance woken; MainLogicGameObj steers and accelerates the car through it.
	/// </summary>
	public static CarScript instance;
	
	/// <summary>
	/// Must be set true during Update on every frame a turn is held, because LateUpdate clears it
	/// and straightens the wheels when it is false.
	/// </summary>
	public bool WheelTurnFlag=false;
	public float _targetSteerAngle;
	public float _BeginAngle;
	
	public float MaxAngleTorque=40f; 	
	public float MaxSteerAngle=30f;
	
	public Vector3 centerofmass;
	public GameObject [] FWheels; 
	
	/// <summary>
	/// Rest yaw of each front wheel, recorded in Start, so steering is added to it and not to the
	/// wheel's current rotation.
	/// </summary>
	public float[] initialFWeelSteerAngle;
	private float frictionK;
	public float SteerAngle;

	/// <summary>
	/// Degrees per second the wheels turn; MainLogicGameObj sets it to 5000 with gyro control and
	/// 360 without when a race starts.
	/// </summary>
	public float SteerAngleRotateSpeed;

	
	
	public void Awake()
	{
		instance=this;
	}
	
	// Use this for initialization
	void Start () 
	{
	
		// FWheels must hold at least two wheels, since indices 0 and 1 are read here and in every
		// FixedUpdate.
		initialFWeelSteerAngle=new float[2];
		
		initialFWeelSteerAngle[0]=FWheels[0].transform.localRotation.eulerAngles.y;	
		initialFWeelSteerAngle[1]=FWheels[1].transform.localRotation.eulerAngles.y;
		
		rigidbody.centerOfMass=centerofmass;
	}
	
	
	void LateUpdate()
	{ 
		// Runs after every Update, so the flag reflects this frame's input: with no turn
		// requested, the target becomes 0.
		if(!WheelTurnFlag)WheelSteerToAngle(0); 
		
		WheelStearingAngleUpdate(_targetSteerAngle);
		
		WheelTurnFlag=false;
	}
	
	
	void OnGUI()
	{
	}
	
	void FixedUpdate()
	{
	    // Rebuilds the local rotation from the rest yaw plus SteerAngle while keeping the x and z
	    // angles, so other rotation on the wheel is not lost.
	    FWheels[0].transform.localRotation= Quaternion.Euler(FWheels[0].transform.localRotation.eulerAngles.x,initialFWeelSteerAngle[0]+SteerAngle,FWheels[0].transform.localRotation.eulerAngles.z);
		FWheels[1].transform.localRotation= Quaternion.Euler(FWheels[1].transform.localRotation.eulerAngles.x,(initialFWeelSteerAngle[1]+SteerAngle),FWheels[1].transform.localRotation.eulerAngles.z);
		
		// Drag factor: airborne 1, on road 1, terrain only 12, or 16 on any ground when no race is
		// going. This gives drag 0.2, 0.2, 2.4 or 3.2.
		if(!OnTerrainStay && !OnRoadStay)frictionK=1f; else {
			frictionK=OnRoadStay?1:12;
			frictionK=MainLogicGameObj._gameStat!=GameStats.going?16:frictionK;
		}
		
		rigidbody.drag=0.2f*frictionK;
		
		if(OnRoadStay || OnTerrainStay){
		
		// The sign from ReturnMovingDirection flips the turn when reversing, as a real car does.
		Vector3 _SteerTorque=Vector3.up * Mathf.Sin(Mathf.Deg2Rad * SteerAngle) *ReturnMovingDirection();
		float _SpeedOfCar=ReturnForwardSpeedVector().magnitude;
		// Torque factor grows from zero with speed and then flattens out. At speed 0 it is 0, so
		// the car cannot turn in place. At speed 10 with MaxAngleTorque 40: 40*(1-e^-3)/ln 20 ≈
		// 12.7, times 3.2 ≈ 40.6. At SteerAngle 30 (sin 0.5) that gives about 20 around the up
		// axis.
		float _SteerTorqueUsualK=MaxAngleTorque *(1f - 1f / Mathf.Exp(0.3f*_SpeedOfCar)) /Mathf.Log(10f+_SpeedOfCar);
		
		_SteerTorque*=_SteerTorqueUsualK*3.2f;
		
		rigidbody.AddRelativeTorque(_SteerTorque);
		
		SideDrag();
		}
				
	}
	
	/// <summary>
	/// Pushes in the car's local frame at a fixed strength of 45 per call, only while grounded.
	/// Callers call it every frame a control is held.
	/// </summary>
	public void accelerate(Vector3 _dir){
	if(!OnRoadStay && !OnTerrainStay)return;
	
	rigidbody.AddRelativeForce(_dir*45f);

	}
	
	private void WheelStearingAngleUpdate(float _targetangle)
	{
		// Snaps when within 0.1 degree, which also avoids dividing by a near-zero gap.
		if(Mathf.Abs(_BeginAngle-_targetangle)<0.1f){_BeginAngle=_targetangle;SteerAngle=_BeginAngle;return;}
	
		// WheelSteerToAngle resets _BeginAngle to the current angle every frame, so the step is
		// about SteerAngleRotateSpeed*deltaTime degrees. For example, speed 360 and dt 0.02 gives
		// a 7.2 degree step toward a 30 degree target (t = 0.24).
		SteerAngle=Mathf.Lerp(_BeginAngle,_targetangle,(SteerAngleRotateSpeed/Mathf.Abs(_BeginAngle-_targetangle))*Time.deltaTime);
	}

	public void WheelSteerToAngle(float _steerAngle)
	{
		_targetSteerAngle=_steerAngle;
		_BeginAngle=SteerAngle;
		}
	
	/// <summary>
	/// Applied in world space against the lateral part of the velocity, so grip grows with the
	/// slide speed.
	/// </summary>
	private void SideDrag()
	{
	if(!OnRoadStay && !OnTerrainStay)return;
	Vector3 sidespeedvect=ReturnSideSpeedVector();
		
	Debug.DrawRay(transform.position,ReturnForwardSpeedVector(),Color.cyan);
	Debug.DrawRay(transform.position,sidespeedvect,Color.red);
		
	rigidbody.AddForce(sidespeedvect* SideDragVal);
	
	}
	
	public Vector3 ReturnForwardSpeedVector()
	{
	return ReturnForwardSpeedVector(transform.rotation,rigidbody.velocity);
	}

	public Vector3 ReturnSideSpeedVector()
	{
	return ReturnSideSpeedVector(transform.rotation,rigidbody.velocity);
	}
	
	public Vector3 ReturnSideSpeedVector(Quaternion _objectRotation, Vector3 _speedVect)
	{
	// Horizontal heading built only from yaw, so pitch and roll of the body do not tilt it.
	Vector3 _RotatedVector = Vector3.right * Mathf.Sin(Mathf.Deg2Rad * _objectRotation.eulerAngles.y) + Vector3.forward * Mathf.Cos(Mathf.Deg2Rad * _objectRotation.eulerAngles.y);
	
	// The cross product of the heading and down is the horizontal axis across the car; projecting
	// onto it keeps only the sliding velocity.
	return Vector3.Project(_speedVect,Vector3.Cross(_RotatedVector,Vector3.down));
	}
	
	private Vector3 ReturnForwardSpeedVector(Quaternion _objectRotation, Vector3 _speedVect)
	{
		Vector3 _RotatedVector = Vector3.right * Mathf.Sin(Mathf.Deg2Rad * _objectRotation.eulerAngles.y) + Vector3.forward * Mathf.Cos(Mathf.Deg2Rad * _objectRotation.eulerAngles.y);
		
		return Vector3.Project(_speedVect,_RotatedVector);
	}
	
	/// <summary>
	/// Returns -1 when the forward velocity points against the heading. Opposite unit vectors
	/// differ by length 2, aligned ones by 0. At zero speed the normalized vector is zero, the
	/// difference has length 1, and the result is 1.
	/// </summary>
	private int ReturnMovingDirection()
	{
	Vector3 _RotatedVector = Vector3.right * Mathf.Sin(Mathf.Deg2Rad*transform.rotation.eulerAngles.y) + Vector3.forward * Mathf.Cos(Mathf.Deg2Rad*transform.rotation.eulerAngles.y);
		
	Vector3 _forwardVector = ReturnForwardSpeedVector();
		
	Vector3 _sideVector=_forwardVector.normalized-_RotatedVector.normalized;
	
	return _sideVector.magnitude>1?-1:1;
	}
	
	void OnCollisionEnter(Collision collisionInfo) {
	// The ground is recognised by object name, so the terrain object must be named exactly
	// "Terrain".
	if(collisionInfo.gameObject.name=="Terrain"){OnTerrainStay=true;return;}
	}
	
	void OnCollisionExit(Collision collisionInfo) {
	if(collisionInfo.gameObject.name=="Terrain")OnTerrainStay=false;
	}
	
	void OnTriggerEnter(Collider collisionInfo)
	{
	if(collisionInfo.gameObject.name=="Trace1")OnRoadStay=true;
	// The checkpoint's object name ("1", "2", "3" or "Finish") is what the score service matches
	// on.
	if(collisionInfo.gameObject.tag=="CheckPoint")
		{InterfaceScoreService.instance.EnteredCheckPoint(collisionInfo.gameObject.name); }
    }
	
	void OnTriggerExit(Collider collisionInfo)
	{
	if(collisionInfo.gameObject.name=="Trace1")OnRoadStay=false;
	}
	
	
}
