using UnityEngine;

public class geometry : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKey(KeyCode.Space))
        {
            // While Space is held, this spins the body about its own up axis; it needs a
            // Rigidbody.
            rigidbody.AddRelativeTorque(0, 10f, 0);
        }
	}
}
