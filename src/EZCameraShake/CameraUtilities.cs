/*
 * Static helpers for vector maths on Euler angles and per-axis scaling.
 */
using UnityEngine;

namespace EZCameraShake
{
	public class CameraUtilities 
	{
		public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
		{
			Vector3 vector;
			// SmoothDampAngle takes the shortest way around 360 degrees, so each axis eases
			// without spinning the long way.
			vector.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
			vector.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
			vector.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);
			return vector;
		}

		public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
		{
			// Vector3 is a struct, so the caller's v is unchanged. For example, (1,2,3) and
			// (2,0,1) give (2,0,3).
			v.x *= w.x;
			v.y *= w.y;
			v.z *= w.z;
			return v;
		}
	}
}
