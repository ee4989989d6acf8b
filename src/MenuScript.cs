/*
 * Drives the main menu: Escape swaps the menu for an exit prompt, buttons load the game scene,
 * open store pages or quit, and the settings panel shows and saves two PlayerPrefs keys. "Sound"
 * holds "True" or "False"; "Control" holds 0, 1 or 2, matching the accel, btns and steer toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour {

	public GameObject menuObj;
	public GameObject exitObj;
	public GameObject settingObj;

	public Toggle soundOn;
	public Toggle soundOff;

	public Toggle accel;
	public Toggle steer;
	public Toggle btns;

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Both objects are null-checked, so Escape does nothing to them when they are not
			// assigned.
			if(exitObj){
				exitObj.SetActive(true);
			}
			if(menuObj){
				menuObj.SetActive(false);
			}

			AdManager.showAdMobAd();
		}
	}


	public void playBtnScript(){
		Application.LoadLevel (1);
		AdManager.showAdMobAd();
	}
	public void moreBtnScript(){
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio+Games");
	}
	public void rateBtnScript(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.examplestudio.real.car.driving.simulator");
	}
	public void yesBtnScript(){
		Application.Quit();
	}
	public void noBtnScript(){
		exitObj.SetActive(false);
		menuObj.SetActive(true);
	}

	public void settingBtnScript(){
		
		settingObj.SetActive (true);
		menuObj.SetActive(false);
		applySetting ();
		AdManager.showAdMobAd();
	}

	void applySetting(){
		if (PlayerPrefs.GetString("Sound","True").Equals("True")) {
			soundOn.isOn = true;
			soundOff.isOn = false;
		} else {
			soundOn.isOn = false;
			soundOff.isOn = true;
		}

		// A missing "Control" key reads as 1, selecting btns by default; any value other than 0 or
		// 1 selects steer.
		if (PlayerPrefs.GetInt("Control",1) == 0) {
			accel.isOn = true;
			btns.isOn = false;
			steer.isOn = false;
		} else if (PlayerPrefs.GetInt("Control",1) == 1) {
			accel.isOn = false;
			btns.isOn = true;
			steer.isOn = false;
		} else  {
			accel.isOn = false;
			btns.isOn = false;
			steer.isOn = true;
		}
	}

	public void accelerometerBtnScript(){
		saveController (0);
		Application.LoadLevel (1);
	}
	public void simpleBtnScript(){
		saveController (1);
		Application.LoadLevel (1);
	}

	public void settingSaveScript () {
		if(soundOn.isOn){
			PlayerPrefs.SetString("Sound","True");
		}else{
			PlayerPrefs.SetString("Sound","False");
		}

		// Toggles are checked in order, so if neither accel nor btns is on, the saved value falls
		// through to 2.
		if (accel.isOn) {
			PlayerPrefs.SetInt("Control",0);
		} else if (btns.isOn) {
			PlayerPrefs.SetInt("Control",1);
		} else  {
			PlayerPrefs.SetInt("Control",2);
		}

		settingObj.SetActive(false);
		menuObj.SetActive(true);

	}

	/// <summary>
	/// Save writes the prefs to disk at once, before the scene load that follows each call.
	/// </summary>
	void saveController(int control){
		PlayerPrefs.SetInt ("Control", control);
		PlayerPrefs.Save ();
	}
}
