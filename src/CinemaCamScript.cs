using UnityEngine;

public class CinemaCamScript : MonoBehaviour {
public GameObject CarObj;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt(CarObj.transform);
			// With tilt control, the view also rolls by the steering tilt.
			if(Input.gyro.enabled)transform.rotation=transform.rotation * Quaternion.Euler(0f,0f,MainLogicGameObj.instance.GyroZ);
		}
	}
