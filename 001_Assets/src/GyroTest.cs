/*
 * Turns target around Y from device tilt, keeping it within limitEulerY degrees of its starting
 * yaw.
 */
using UnityEngine;

public class GyroTest : MonoBehaviour
{
	public Transform	target;
	public float			speed;
	public float			limitEulerY;
	
	private float			orgEulerY;
	
	private void Start()
	{
		orgEulerY	= target.rotation.eulerAngles.y;
	}
	
	private float GetMouseAcceleration()
	{
		if (Input.GetMouseButton(1) == false)
			return 0.0f;
		
		if (Input.mousePosition.x / Screen.width > 0.5f)
			return 0.1f;
		
		return -0.1f;
	}
	
	private float GetAcceleration()
	{
		return Input.acceleration.x;
	}
	
	private void Update()
	{
		float	acc	= GetAcceleration() * Time.deltaTime * speed;
		
		if (acc == 0.0f)
			return;
		
		Vector3	angle	= target.rotation.eulerAngles;
                
		float	y	= angle.y - acc;
		
		// Yaw above 300 is shifted by -360, so 355 compares as -5 against the start angle.
		if (y > 300.0f)
			y	-= 360.0f;
		
		// A step past the limit is dropped, so the target rests at the edge until tilt reverses.
		if (Mathf.Abs(orgEulerY - y) > limitEulerY)
			acc	= 0.0f;
		
		if (acc == 0.0f)
			return;
			
		angle.y	-= acc;

		target.rotation	= Quaternion.Euler(angle);
	}
}
