using UnityEngine;

public class Follow : MonoBehaviour {

    public Transform target;

    private float distance = 10f;
    private float height = 2.5f;
    private float heightDamping = 2;
    private float rotationDamping = 6;

    void Start()
    {

    }

    void LateUpdate()
    {
        if (!target)
            return;

        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        // The camera sits 10 units behind along the damped yaw; its height lags separately.
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        transform.position = new Vector3( transform.position.x, currentHeight, transform.position.z);

        // Always look at the target
        transform.LookAt(target);
		// Roll is applied after LookAt, because LookAt overwrites the rotation.
		if(Input.gyro.enabled)transform.rotation=transform.rotation * Quaternion.Euler(0f,0f,MainLogicGameObj.instance.GyroZ);
    }
}
