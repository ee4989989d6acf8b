using UnityEngine;

namespace BRIDAVEX
{
	/// <summary>
	/// The car that VehicleStandardInput drives: turns its inputs into a speed and moves and turns
	/// the car along its heading.
	/// </summary>
	public class VehicleController : MonoBehaviour
	{
		public float acceleration = 20f;                        // km/h gained per second at full throttle
		public float brakeDeceleration = 40f;                   // km/h lost per second at full brake
		public float handbrakeDeceleration = 60f;               // km/h lost per second with the handbrake on
		public float rollingDrag = 2f;                          // km/h lost per second with no throttle
		public float topSpeed = 140f;                           // km/h forward
		public float topReverseSpeed = 30f;                     // km/h backward
		public float turnRate = 60f;                            // degrees per second at full steer

		public float steerInput;                                // -1 (left) to 1 (right)
		public float throttleInput;                             // -1 to 1, negative drives backward
		public float brakeInput;                                // 0 to 1
		public float handbrakeInput;                            // any positive value is the full handbrake

		public float speed;                                     // km/h, negative while driving backward

		private void FixedUpdate()
		{
			speed += throttleInput * acceleration * Time.deltaTime;

			// brakes and drag bring the speed toward 0 without crossing it
			float slowing = brakeInput * brakeDeceleration;
			if(handbrakeInput > 0f)
			{
				slowing += handbrakeDeceleration;
			}
			if(throttleInput == 0f)
			{
				slowing += rollingDrag;
			}
			if(speed > 0f)
			{
				speed = Mathf.Clamp(speed - slowing * Time.deltaTime, 0f, topSpeed);
			}
			else
			{
				speed = Mathf.Clamp(speed + slowing * Time.deltaTime, -topReverseSpeed, 0f);
			}

			// the car turns only while it moves, up to full turn rate from 10 km/h
			transform.Rotate(0f, steerInput * turnRate * Time.deltaTime * Mathf.Clamp(speed / 10f, -1f, 1f), 0f);
			transform.Translate(0f, 0f, speed / 3.6f * Time.deltaTime);
		}

		/// <summary>
		/// Stops the car and sets it upright, keeping its heading.
		/// </summary>
		public void ResetVehicle()
		{
			speed = 0f;
			transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
		}
	}
}
