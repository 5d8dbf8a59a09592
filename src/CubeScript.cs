using UnityEngine;

public class CubeScript : MonoBehaviour {

public float _Angx, _Angz;
public Vector3 _vectRot;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	_vectRot=(transform.rotation * Quaternion.Euler(0f,0f,0f)).eulerAngles; 
	// Asin(Sin(x)) folds 0..360 into -90..90, e.g. 350 becomes -10.
	_Angx=Mathf.Asin(Mathf.Sin(_vectRot.x*Mathf.Deg2Rad))*Mathf.Rad2Deg;
		}
	}
