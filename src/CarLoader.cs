/*
 * Replaces every CarScript object in the scene with a new instance of carPrefab at this object's
 * position and rotation, then hands the new car to the cinema camera and the follow camera.
 */
using UnityEngine;

public class CarLoader : MonoBehaviour
{
    public CinemaCamScript ccs;
    public Follow followCam;
    public GameObject carPrefab;

    /***
    * Sets the the car prefab to be used.
    **/
    public void SetPrefabCar()
    {
        CarScript[] PlayerCars = GameObject.FindObjectsOfType<CarScript>();

        foreach (CarScript obj in PlayerCars)
        {
            Object.DestroyImmediate(obj.gameObject);
        }


        GameObject CarObj = (GameObject)Instantiate(carPrefab, transform.position, transform.rotation);
        // Drops the "(Clone)" suffix that Instantiate adds to the name.
        CarObj.name = carPrefab.name;
        ccs.CarObj = CarObj;
        followCam.target = CarObj.transform;

    }
}
