using UnityEngine;

public class geometry : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// FixedUpdate is called once per physics step, so the torque does not follow the frame rate
	void FixedUpdate () {
        if (Input.GetKey(KeyCode.Space))
        {
            // While Space is held, this spins the body about its own up axis; it needs a
            // Rigidbody.
            rigidbody.AddRelativeTorque(0, 10f, 0);
        }
	}
}
