using UnityEngine;
using UnityEngine.UI;

namespace BRIDAVEX
{
	/// <summary>
	/// Vehicle standard input.
	/// based on Unity Asset Standard Assets/VehicleControll/Scripts/CarUserControl.cs
	/// </summary>
	public class VehicleStandardInput : MonoBehaviour 
	{

		public bool continuousForwardAndReverse = true;           // if true, forward and reverse are chosen from the current vehicle speed, if false, a brake key decides between them
		
		public VehicleController target;                        // the vehicle controller that will receive the input from this script

		public string steerAxis = "Horizontal";                 // the name of the input axis for steering
		public string throttleAndBrakeAxis = "Vertical";        // the name of the input axis for throttle and brake
		public string handbrakeAxis = "Jump";                   // the name of the input axis for handbrake
		public KeyCode resetVehicleKey = KeyCode.Return;        // the key to reset the vehicle if it overturns

		public GameObject accelrometer;

		public GameObject simple;

		public GameObject steer;

		private float steerInput;                              // stores the steer input value
		private float forwardInput;                            // stores the forward drive input value
		private float reverseInput;                            // stores the reverse drive input value
		private float handbrakeInput;                          // stores the handbrake input value

		public Text speedText;                                 // a Text to display the vehicle speed

		public Text gearText;                                  // a Text to display the gear

		private int gear;                                      // stores the current gear

		public GameControllerScript control;

		private int controllerValue=1;

		private bool m_doReset;                                // if true, the user pressed the reset key

		//Function linked to Back button
		public void crossBtnScript()
		{
			Application.LoadLevel(0);
		}



		private void OnEnable()
		{
			// if the reference to VehicleController is not set
			if(target == null)
			{
				// try to get a VehicleController component from the same GameObject
				target = GetComponent<VehicleController>();
			}
		}
	
		// Use this for initialization
		private void Start () {
			// With no saved choice this falls back to 1. Here 0 means tilt, 1 buttons, and any
			// other value the steering wheel. Only 0, 1 and 2 update steerInput.
			controllerValue = PlayerPrefs.GetInt("Control", 1);
			Debug.Log (controllerValue);
			if(controllerValue==0)
			{
				accelrometer.SetActive(true);
			}
			else if(controllerValue==1)
			{
				simple.SetActive(true);
			}
			else
			{
				steer.SetActive(true);
			}
		}
	
		// Update is called once per frame
		private void Update ()
		{
			// if we haven't set the VehicleController reference in the editor or VehicleController wasn't in the same game object
			if(target == null)
			{
				// we can't drive without the VehicleController, so nothing can be done
				return;
			}
			
			// Recorded here because GetKeyDown is true only for the frame of the press, and
			// FixedUpdate may not run that frame. The reset itself is applied in FixedUpdate.
			if(Input.GetKeyDown(resetVehicleKey))
			{
				m_doReset = true;
			}
		}

		/// <summary>
		/// Function to set the Stearing,forword,reverse and hand brake input values
		/// </summary>
		void setMobileInput()
		{
			if(control.speed ){
				// Lerp's factor is clamped to 1, so at a fixed step of 0.02 this is Lerp(0, 5,
				// 0.2) = 1, full throttle. A smaller step gives less.
				forwardInput = Mathf.Clamp01(Mathf.Lerp(0, 5,Time.deltaTime*10));
			}
			else{
				forwardInput = 0f;
			}
			
			if(control.reverseSp){
				reverseInput = Mathf.Clamp(Mathf.Lerp(0, 5,Time.deltaTime*10),0,1);
			}
			else{
				reverseInput = 0f;
			}
			
			if(control.isBrake){
				handbrakeInput = 50f; 
			}else{
				handbrakeInput = 0f;
			}
			setSteerInput ();
		}

		/// <summary>
		/// Function to set the Stearing Input
		/// </summary>
		void setSteerInput()
		{
			//Simple controller input Steering Implementation
			if(controllerValue==1){
			if (control.isLeft) {               
				// Moves 20% of the remaining way to -1 per 0.02 step (0, -0.2, -0.36, ...). The
				// upper bound keeps the value from rising while left is held.
				steerInput = Mathf.Clamp (Mathf.Lerp(steerInput,-1,Time.deltaTime * 10),-1,steerInput);

				} else if (control.isRigh) {                    
					steerInput = Mathf.Clamp (Mathf.Lerp(steerInput,1, Time.deltaTime *10),steerInput,1);
					} else {
					// With no button held, steering decays toward zero without reaching it
					// exactly.
					steerInput = Mathf.Lerp (steerInput, 0, Time.deltaTime * 10);

					}
				}
			//Use Acclerometer input for controlling Steering in Mobile
			if(controllerValue==0){
				steerInput  = Mathf.Clamp(Input.acceleration.x,-1,1);
				}

			//Use Touch based input for controlling Steering in Mobile
			if(controllerValue==2){


					// Scaled by frame time, so the same angle steers harder at slower frame rates:
					// angle 90 at a step of 0.02 gives 0.0055555557 * 90 * 0.02 * 30 = 0.3.
					steerInput=0.0055555557f * GlobalVariable.angle * Time.deltaTime * 30;

				}

		}
		

		// FixedUpdate is called once per fixed time step
		private void FixedUpdate ()
		{			            
	
			// if we haven't set the VehicleController reference in the editor or VehicleController wasn't in the same game object
			if(target == null)
			{
				// we can't drive without the VehicleController, so nothing can be done
				return;
			}

			// stores the input value of the brakes
			float brakeInput = Mathf.Clamp01 (-Input.GetAxis(throttleAndBrakeAxis));

			setMobileInput ();

			// stores the throttle and brake inputs in the reference vehicleController
			float throttleInput = 0f;
			float reverseInputValue = 0f;

			// if we are using a single continuous throttle and brake axis, do a couple of things differently
			if(continuousForwardAndReverse)
			{
				// see if we're moving forward, reversing or accelerating
				if(target.speed > 0.1f)
				{
					// we're moving forward, so reverse input acts as brake
					throttleInput = forwardInput;
					// While moving forward, reverse input is passed on as brake.
					reverseInputValue = reverseInput;
				}
				else if(reverseInput > 0.1f)
				{
					// increase the reverse torque
					throttleInput = -reverseInput;
					reverseInputValue = 0f;
				}
				else if(forwardInput > 0.1f)
				{
					// brake while still moving backwards, otherwise accelerate forward
					if(target.speed < -0.1f)
					{
						// Forward input brakes while the car is still rolling backward.
						throttleInput = 0f;
						reverseInputValue = forwardInput;
					}
					else
					{
						throttleInput = forwardInput;
						reverseInputValue = 0f;
					}
				}
			}
			// otherwise we have seperate throttle and brake axis
			else
			{
				// check if a brake key is held
				bool brake = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
				
				// then set the throttle to the throttle value
				if(!brake)
				{
					throttleInput = forwardInput;
					reverseInputValue = reverseInput;
				}
				// otherwise set it to the negative brake input as the Vehicle Controller uses negative torque for reversing
				else
				{
					// With a brake key held, reverse is sent as negative throttle.
					throttleInput = -reverseInput;
					reverseInputValue = 0f;
				}

			}

			target.steerInput = steerInput;
			target.throttleInput = throttleInput;
			target.brakeInput = reverseInputValue;
			target.handbrakeInput = handbrakeInput;

			// get the speed from the vehicle
			int _speed = (int)target.speed;
			GameControllerScript.carSpeed = _speed;
			
			// display km/h in the Text instead of game speed
			speedText.text = _speed + " km/h";
			
			// Later checks overwrite earlier ones, so the highest passed threshold wins: 65 gives
			// gear 3. A negative speed matches none and keeps the previous gear.
			if(_speed>0){
				gear = 1;
			}
			if(_speed>20){
				gear = 2;
			}
			if(_speed>50){
				gear = 3;
			}
			if(_speed>80){
				gear = 4;
			}
			if(_speed>110){
				gear = 5;
			}
			if(_speed==0){
				gear = 0;
			}

			gearText.text = string.Empty+gear;
			
			// if we pressed the reset key, reset the vehicle position
			if(m_doReset)
			{
				target.ResetVehicle();
				m_doReset = false;
			}	
		}
	}	
}
