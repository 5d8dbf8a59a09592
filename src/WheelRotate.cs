/*
 * Spins a wheel about its local z axis in proportion to the parent car's forward speed, reversing
 * when the car backs up. It reads speed through the CarScript on its parent and uses the same
 * backward test as CarScript's moving direction.
 */
using UnityEngine;

public class WheelRotate : MonoBehaviour {
	private GameObject Car;
	public float WheelSideK=1f;
	public float AngleMax=360; 
	// Use this for initialization
	void Start () {
		Car=transform.parent.gameObject;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	RotateMe();
	}
	
	private void RotateMe()
	{
		Vector3 _RotatedVector = Vector3.right * Mathf.Sin(Mathf.Deg2Rad * Car.transform.rotation.eulerAngles.y) + Vector3.forward * Mathf.Cos(Mathf.Deg2Rad * Car.transform.rotation.eulerAngles.y);
		
		Vector3 _forwardVector = Car.GetComponent<CarScript>().ReturnForwardSpeedVector();
		
		// With speed 10, dt 0.02, AngleMax 360 and WheelSideK 1, the wheel turns 72 degrees in one
		// physics step.
		float _turnAngle=_forwardVector.magnitude * Time.deltaTime * AngleMax * WheelSideK;
		
		Vector3 _sideVector=_forwardVector.normalized-_RotatedVector.normalized;
		
		// Opposite unit vectors differ by length 2, so the spin reverses when velocity points
		// against the heading; at zero speed the angle is already 0.
		_turnAngle*=(_sideVector.magnitude>1?-1:1);
		
		transform.localRotation=transform.localRotation *  Quaternion.Euler(0,0,_turnAngle);
	}
}
