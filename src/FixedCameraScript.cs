using UnityEngine;

public class FixedCameraScript : MonoBehaviour {
	private Quaternion zeroRotation;
	// Use this for initialization
	void Start () {
		// The scene rotation is kept so the roll is applied from it, never accumulated.
		zeroRotation=transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {
	if(Input.gyro.enabled){transform.localRotation=zeroRotation * Quaternion.Euler(0f,0f,MainLogicGameObj.instance.GyroZ);}
	}
}
