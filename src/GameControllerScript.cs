/*
 * Runs the driving session. On start it activates the truck picked by the saved "Truck" index,
 * takes that truck's fourth child as the follow camera and picks a random skybox. Each frame it
 * shows the static carSpeed, an mm:ss timer and a cash figure. When gameFailed is set, the first
 * frame that sees it freezes time, shows the failed dialog and banks the cash. Pointer handlers
 * set the drive flags, and the pause, resume, replay and menu buttons switch time scale, dialogs
 * and listener volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameControllerScript : MonoBehaviour {

	public GameObject[] cars;

	public Material[] skyboxs;
	

	public Light light;


	public int carIndex;

	public static GameObject followCam = null;


	public GameObject failedDialog;
	public GameObject pauseDialog;
	public GameObject menuDialog;

	public static bool gamePause;
	public static bool gameFailed;

	public static int carSpeed;


	public bool isLeft;
	public bool isRigh;
	public bool speed;

	public bool reverseSp;

	public bool isBrake;


	public  Text speedText;
	public  Text cashText;
	public  Text timeText;
	private float timer;
	float cashCounter;

	void Start () {
		carIndex = PlayerPrefs.GetInt ("Truck", 0);
		cars [carIndex].SetActive (true);
		// GetChild(3) needs the chosen truck to have at least four children, and followCam must be
		// set here before setSkybox reads its children.
		followCam = cars [carIndex].transform.GetChild (3).gameObject;

		cashCounter = 0;
		timer = 0;
		setSkybox ();
	}


	void setSkybox(){
		// Integer Random.Range excludes 1000, so val is always a valid index; with three skyboxes,
		// 334 of the 1000 draws give 0. Index 0 is the one case that turns the light off and
		// enables the camera's last child.
		int val = Random.Range (0, 1000) % skyboxs.Length;
		if (val == 0){
			light.intensity = 0f;
			followCam.transform.GetChild(followCam.transform.childCount-1).gameObject.SetActive(true);
		}
		else{
			light.intensity = 1.25f;
			followCam.transform.GetChild(followCam.transform.childCount-1).gameObject.SetActive(false);
		}
		RenderSettings.skybox = skyboxs[val];
	}
	void Update () {


		if (gameFailed){
			// The activeSelf check runs this block once per failure, so cash is not added again on
			// later frames while the dialog stays up.
			if (!failedDialog.activeSelf){
				Time.timeScale =0;
				failedDialog.SetActive(true);

				int cash = PlayerPrefs.GetInt("Cash" , 0);
				// Banked cash is cashCounter*100 truncated, e.g. 12.345 gives 1234; isFailed then
				// stops replay and menu from banking it a second time.
				PlayerPrefs.SetInt("Cash" , cash+ (int)(cashCounter*100));
				GlobalVariable.isFailed = true;
				if(PlayerPrefs.GetString("Sound","True").Equals("True")){
					AudioListener.volume = 0;
				}
				AdManager.showUnityAd();
			}
		}

		speedText.text = string.Empty + carSpeed;

		timer += Time.deltaTime;
		timeText.text = formatTime((int)timer);

		// Cash accrues only while carSpeed is above 10; with timeScale at 0, deltaTime is 0, so
		// nothing accrues while frozen.
		if(carSpeed>10){
			cashCounter+= Time.deltaTime;
			cashText.text = string.Empty + (int)(cashCounter*100);
		}



	}


	/// <summary>
	/// Splits whole seconds and zero-pads parts below 10, e.g. 125 gives "02:05"; minutes are not
	/// capped, so 3725 gives "62:05".
	/// </summary>
	string formatTime(int time){
		int minute, sec;
		string minS, secS;
		minute = time/60;
		sec = time %60;



		if (minute > 9){
			minS = string.Empty + minute;
		}else{
			minS = "0" + minute;
		}
		if (sec>9){
			secS = string.Empty + sec;
		}else{
			secS = "0" + sec;
		}


		return minS + ":" + secS;
	}

	public void headLightScript(){

		GameObject car = cars [carIndex];
		if (car) {
			
			// The truck's last child is treated as its headlight object and flips on or off with
			// each call.
			GameObject h = car.transform.GetChild (car.transform.childCount - 1).gameObject;
			if (h) {
				h.SetActive (!h.activeSelf);
			}
		}

	}

	/// <summary>
	/// Each down/up pair sets and clears one public flag, so a flag stays true only while its
	/// on-screen button is held.
	/// </summary>
	public void leftPointerDown(){
		isLeft = true;
	}
	public void rightPointerDown(){
		isRigh = true;
	}

	public void leftPointerUp(){
		isLeft = false;
	}
	public void rightPointerUp(){
		isRigh = false;
	}

	public void speedPointerDown(){
		speed = true;
	}
	public void speedPointerUp(){
		speed = false;
	}

	public void reversePointerDown(){
		reverseSp = true;
	}
	public void reversePointerUp(){
		reverseSp = false;
	}

	public void isBrakeDown(){
		isBrake = true;
	}
	public void isBrakeUp(){
		isBrake = false;
	}

	public void pauseBtnScript(){
		
		// A zero timeScale halts deltaTime, so timer and cash stop advancing until resume sets it
		// back to 1.
		Time.timeScale = 0f;
		pauseDialog.SetActive (true);
		menuDialog.SetActive(false);
		GlobalVariable.isPause = true;
		if(PlayerPrefs.GetString("Sound","True").Equals("True")){
			AudioListener.volume = 0;
		}
		AdManager.showUnityAd();
	}

	public void resumeBtnScript(){
		
		Time.timeScale = 1f;
		pauseDialog.SetActive (false);
		menuDialog.SetActive(true);
		GlobalVariable.isFailed = false;
		GlobalVariable.isPause = false;
		if(PlayerPrefs.GetString("Sound","True").Equals("True")){
			AudioListener.volume = 1;
		}
	}

	public void replayBtnScript(){
		// timeScale persists across scene loads, so it is restored first; the static gamePause and
		// gameFailed flags also survive the reload and are cleared below.
		Time.timeScale = 1f;
		Application.LoadLevel (2);
		failedDialog.SetActive (false);
		pauseDialog.SetActive (false);
		gamePause = false;
		gameFailed = false;

		// Cash is banked before the counter is zeroed, unless the failure has banked it already.
		if (!GlobalVariable.isFailed){
			int cash = PlayerPrefs.GetInt("Cash" , 0);
			PlayerPrefs.SetInt("Cash" , cash+ (int)(cashCounter*100));
		}
		cashCounter = 0;
		timer = 0;
		GlobalVariable.isFailed = false;
		GlobalVariable.isPause = false;
		if(PlayerPrefs.GetString("Sound","True").Equals("True")){
			AudioListener.volume = 1;
		}
	}

	public void menuBtnScript(){

		// Follows the same banking rule as replay, but loads scene 0 instead of scene 2.
		Time.timeScale = 1f;
		Application.LoadLevel (0);
		if (!GlobalVariable.isFailed){
			int cash = PlayerPrefs.GetInt("Cash" , 0);
			PlayerPrefs.SetInt("Cash" , cash+ (int)(cashCounter*100));
		}
		cashCounter = 0;
		timer = 0;
		GlobalVariable.isFailed = false;
		GlobalVariable.isPause = false;

		failedDialog.SetActive (false);
		pauseDialog.SetActive (false);
		gameFailed = false;

		if(PlayerPrefs.GetString("Sound","True").Equals("True")){
			AudioListener.volume = 1;
		}
		AdManager.showAdMobAd();
	}
		
}
