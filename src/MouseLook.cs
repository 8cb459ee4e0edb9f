/*
 * Rotates the object while the left mouse button is held. Yaw follows Mouse X, and pitch
 * accumulates from Mouse Y, is clamped to minimumY..maximumY and is applied negated. Any axes
 * setting other than MouseXAndY changes pitch only and keeps the current yaw. Start applies a
 * one-time rotation of h degrees about x.
 */
using UnityEngine;


[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : KTBehavior
{
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	public float h=-180;

	float rotationY = 0F;
	
	void Update ()
	{
		if (Input.GetMouseButton(0))
		{
			if (axes == RotationAxes.MouseXAndY)
			{
				float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
				
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
				
				transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
			}
			else
			{
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
				
				transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
			}
		}
	}
	
	void Start ()
	{
		transform.Rotate(h, 0, 0);
	}
}
