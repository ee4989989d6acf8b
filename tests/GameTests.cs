/*
 * Drives the scripts through Host.Command and Host.Load, the same entry points the console loop
 * uses, and checks the returned state text, the components and the saved prefs. xUnit builds a new
 * GameTests for each test, so the constructor resets the static state that one test could leave
 * behind. Parallel runs are disabled because every test shares the host's statics and the
 * redirected console.
 */
using System;
using System.IO;
using System.Linq;
using BRIDAVEX;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scripts joined in the example's scenes, driven through its commands.
public class GameTests {
	/// <summary>
	/// A fresh writer per test instance, so Ads counts only what the current test printed.
	/// </summary>
	readonly StringWriter output = new StringWriter();   // what the ads, OpenURL and Debug.Log print

	public GameTests() {
		// Clears only the in-memory prefs. PlayerPrefs.txt keeps whatever an earlier Save wrote.
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		AudioListener.volume = 1;
		GameControllerScript.gameFailed = false;
		GlobalVariable.isFailed = GlobalVariable.isPause = false;
		Application.quitting = false;
		Input.keys.Clear();
		// Every Console.WriteLine goes here, Debug.Log included, so the console loop prints
		// nothing during tests.
		Console.SetOut(output);
	}

	/// <summary>
	/// Returns only the last command's reply, so an error from an earlier command in the list goes
	/// unseen.
	/// </summary>
	static string Run(params string[] commands) {
		string state = null;
		foreach (string command in commands) state = Host.Command(command);
		return state;
	}

	/// <summary>
	/// Follows carIndex, so this is whichever car the controller drives, not a fixed one.
	/// </summary>
	static GameObject Car { get { return Host.game.cars[Host.game.carIndex]; } }

	static VehicleController Controller { get { return Car.GetComponent<VehicleController>(); } }

	/// <summary>
	/// Counts whole lines, so "Ad: AdMob" inside a longer line is not counted.
	/// </summary>
	int Ads(string network) { return output.ToString().Split('\n').Count(line => line.Trim() == "Ad: " + network); }

	[Fact]
	public void MenuPlaysOpensTheStoreAndAsksBeforeQuitting() {
		Host.Load(0);
		Run("click moreBtnScript", "click rateBtnScript");
		Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=", output.ToString());
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", output.ToString());
		// Escape swaps the menu for the exit panel, and "no" brings the menu back. The state
		// begins with the shown panels, so StartsWith checks the whole list.
		Assert.StartsWith("level 0 | shown: exitPanel\n", Run("key Escape"));
		Assert.StartsWith("level 0 | shown: menuPanel\n", Run("click noBtnScript"));
		Assert.StartsWith("level 1 ", Run("click playBtnScript"));
		Assert.Equal(2, Ads("AdMob"));
		// The quit has to follow the reload, because level 1 has no scripts with a yesBtnScript
		// method.
		Run("load 0", "click yesBtnScript");
		Assert.True(Application.quitting);
	}

	[Fact]
	public void SettingsShowAndSaveSoundAndControl() {
		Host.Load(0);
		Run("click settingBtnScript");
		Assert.True(Host.menu.soundOn.isOn && Host.menu.btns.isOn && !Host.menu.soundOff.isOn && !Host.menu.accel.isOn && !Host.menu.steer.isOn);
		// With soundOn and btns off, the Save click stores Control 2 and Sound False. The second
		// settings click then shows soundOff and steer on.
		Assert.EndsWith("saved Cash 0 Control 2 Sound False", Run("toggle soundOn off", "toggle btns off", "click settingSaveScript"));
		Run("click settingBtnScript");
		Assert.True(Host.menu.soundOff.isOn && Host.menu.steer.isOn && !Host.menu.soundOn.isOn && !Host.menu.btns.isOn);
		Assert.StartsWith("level 0 | shown: menuPanel\n", Run("toggle accel on", "click settingSaveScript"));
		Assert.Equal(0, PlayerPrefs.GetInt("Control", 1));
	}

	[Fact]
	public void ControlChoiceIsStoredAtOnceAndPlays() {
		Host.Load(0);
		Assert.StartsWith("level 1 ", Run("click accelerometerBtnScript"));
		// Reads the file itself, so the check passes only if the choice was written at once, not
		// at Main's final Save.
		Assert.Contains("Control\t0", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
		Run("load 0", "click simpleBtnScript");
		Assert.Equal(1, PlayerPrefs.GetInt("Control", 0));
	}

	[Fact]
	public void RunStartsTheSavedCarUnderTheSky() {
		PlayerPrefs.SetInt("Truck", 1);
		bool night = false, day = false;
		// The sky differs between loads, so fifty loads make it close to certain that both a night
		// and a non-night sky appear. Each load must then match the light intensity and the
		// camera's first child to that sky.
		for (int i = 0; i < 50; i++) {
			Host.Load(2);
			Assert.True(Host.game.cars[1].activeSelf && !Host.game.cars[0].activeSelf);
			bool isNight = RenderSettings.skybox == Host.game.skyboxs[0];
			Assert.Equal(isNight ? 0f : 1.25f, Host.game.light.intensity);
			Assert.Equal(isNight, GameControllerScript.followCam.transform.GetChild(0).gameObject.activeSelf);
			night |= isNight;
			day |= !isNight;
		}
		Assert.True(night && day);
	}

	[Fact]
	public void HeadlightButtonSwitchesTheCarsLastChild() {
		Host.Load(2);
		// Load adds the headlight after the camera, so it is the car's last child.
		GameObject headlight = Car.transform.GetChild(Car.transform.childCount - 1).gameObject;
		Run("click headLightScript");
		Assert.True(headlight.activeSelf);
		Run("click headLightScript");
		Assert.False(headlight.activeSelf);
	}

	[Fact]
	public void SpeedButtonDrivesTheCarAndEarnsCashOnTheHud() {
		Host.Load(2);
		// Run 3 is 150 frames of throttle, and the speed must land between 55 and 65 km/h. The
		// HUD's integer speed must equal the truncated controller speed.
		Run("click speedPointerDown", "run 3");
		Assert.Equal((int)Controller.speed, GameControllerScript.carSpeed);
		Assert.InRange(Controller.speed, 55, 65);
		Assert.Equal(Host.game.speedText.text + " km/h", Car.GetComponent<VehicleStandardInput>().speedText.text);
		Assert.Contains("gear 3", Host.State());
		Assert.Contains("gear 5", Run("run 3"));
		int cash = int.Parse(Host.game.cashText.text);
		Assert.InRange(cash, 500, 600);
		Assert.Contains("saved Cash " + cash, Run("click menuBtnScript"));
		Assert.Equal(1, Ads("AdMob"));
	}

	[Fact]
	public void FailureEndsTheRunOnceAndReplayOrMenuClearIt() {
		Host.Load(2);
		// A second hit and another second of running must leave the state unchanged. With
		// timeScale 0 no FixedUpdate runs, and the failure is handled once.
		string failed = Run("click speedPointerDown", "run 2", "hit");
		Assert.StartsWith("level 2 | shown: failedDialog", failed);
		Assert.Equal(failed, Run("run 1", "hit"));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(1, Ads("Unity Ads"));
		Assert.True(GlobalVariable.isFailed);
		int banked = PlayerPrefs.GetInt("Cash", 0);
		Assert.InRange(banked, 120, 170);

		// Replay hides the failed dialog and clears the statics but keeps the banked cash. A
		// second failure then banks more on top of it.
		Assert.StartsWith("level 2 | shown: menuDialog", Run("click replayBtnScript"));
		Assert.True(Time.timeScale == 1 && AudioListener.volume == 1 && !GameControllerScript.gameFailed && !GlobalVariable.isFailed);
		Assert.Equal(banked, PlayerPrefs.GetInt("Cash", 0));

		PlayerPrefs.SetString("Sound", "False");
		Run("click speedPointerDown", "run 2", "hit");
		banked = PlayerPrefs.GetInt("Cash", 0);
		Assert.InRange(banked, 240, 340);
		Run("click menuBtnScript");
		Assert.Equal(banked, PlayerPrefs.GetInt("Cash", 0));
		// Sound is saved as False here, yet the volume must be back to 1 after the menu button.
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal(0, Host.level);
		Assert.True(Time.timeScale == 1 && !GameControllerScript.gameFailed);
	}

	[Fact]
	public void PauseStopsTimeAndResumeGoesOn() {
		Host.Load(2);
		string paused = Run("run 1", "click pauseBtnScript");
		Assert.StartsWith("level 2 | shown: pauseDialog", paused);
		Assert.True(Time.timeScale == 0 && AudioListener.volume == 0 && GlobalVariable.isPause);
		// While paused, a second of frames changes nothing in the state, because deltaTime is 0
		// and FixedUpdate is skipped.
		Assert.Equal(paused, Run("run 1"));
		// One second before the pause plus 1.1 s after the resume reads as 00:02.
		Assert.Contains("time 00:02", Run("click resumeBtnScript", "run 1.1"));
		Assert.True(AudioListener.volume == 1 && !GlobalVariable.isPause);
		Assert.Equal(1, Ads("Unity Ads"));
	}

	[Fact]
	public void TimerReadsMinutesAndSeconds() {
		Host.Load(2);
		// 605 seconds is 10 minutes 5 seconds. The run of 605.1 s is 30255 frames.
		Assert.Contains("time 10:05", Run("run 605.1"));
	}

	[Fact]
	public void ReverseBrakeAndHandbrakeFollowTheCarsSpeed() {
		Host.Load(2);
		// One second of reverse gives a speed between -10 and -19 km/h, with gear 0 shown.
		Assert.Matches(@"speed -1\d \| -1\d km/h gear 0", Run("click reversePointerDown", "run 1"));
		Run("click reversePointerUp", "click speedPointerDown", "run 0.1");
		// Pressing forward while still rolling backward gives brake 1 and no throttle. Throttle
		// comes only after the car has stopped.
		Assert.Equal((0, 1, true), (Controller.throttleInput, Math.Round(Controller.brakeInput, 3), Controller.speed < 0));
		Run("run 2");
		Assert.Equal((1, true), (Math.Round(Controller.throttleInput, 3), Controller.speed > 10));
		Run("click reversePointerDown", "run 0.1");
		Assert.Equal(1, Controller.brakeInput, 3);
		// Reverse while moving forward brakes. The brake button sets the handbrake input to 50,
		// and one second brings the car to 0.
		Assert.Contains(" 0 km/h gear 0", Run("click speedPointerUp", "click reversePointerUp", "click isBrakeDown", "run 1"));
		Assert.Equal(50, Controller.handbrakeInput);
	}

	[Fact]
	public void BrakeKeyModeSendsReverseAsThrottleOnlyWithTheKeyHeld() {
		Host.Load(2);
		Car.GetComponent<VehicleStandardInput>().continuousForwardAndReverse = false;
		// With continuous mode off, reverse only brakes a stopped car. Speed stays exactly 0 until
		// LeftControl is held.
		Run("click reversePointerDown", "run 1");
		Assert.Equal((1, 0f), (Math.Round(Controller.brakeInput, 3), Controller.speed));
		// The key stays in Input.keys across the run, because only the key command clears it.
		Input.keys.Add(KeyCode.LeftControl);
		Run("run 1");
		Assert.Equal((-1, true), (Math.Round(Controller.throttleInput, 3), Controller.speed < -10));
	}

	[Theory]
	[InlineData(1, "click leftPointerDown", false)]
	[InlineData(1, "click rightPointerDown", true)]
	[InlineData(0, "tilt 0.5", true)]
	[InlineData(2, "wheel -90", false)]
	public void EachControlTurnsTheCar(int control, string steer, bool right) {
		PlayerPrefs.SetInt("Control", control);
		Host.Load(2);
		// Control 0, 1 and 2 map to the tilt, buttons and wheel panels, and the saved choice must
		// show the matching one.
		Assert.Contains(new[] { "tiltPanel", "buttonsPanel", "wheelPanel" }[control], Host.State());
		Input.acceleration.x = 0;
		GlobalVariable.angle = 0;
		Run(steer, "click speedPointerDown", "run 2");
		// Rotate keeps the heading within 0 to 360, so a right turn reads 5 to 180 and a left turn
		// wraps to 180 to 355.
		Assert.InRange(Car.transform.eulerAngles.y, right ? 5 : 180, right ? 180 : 355);
	}

	[Fact]
	public void ResetKeyStopsTheCarAndBackButtonGoesToTheMenu() {
		Host.Load(2);
		// Return resets the car one frame later. The speed is 0, but the heading gained from the
		// right turn stays.
		Run("click speedPointerDown", "click rightPointerDown", "run 1", "click speedPointerUp", "key Return", "run 0.02");
		Assert.Equal(0, Controller.speed);
		Assert.True(Car.transform.eulerAngles.y > 0);
		Assert.StartsWith("level 0 ", Run("click crossBtnScript"));
	}

	[Fact]
	public void ExampleAnswersWhatItDoesNotKnow() {
		// Level 1 builds only the root, so no button, menu or car exists there to answer a
		// command.
		Host.Load(1);
		Assert.Equal("no level 7", Run("load 7"));
		Assert.Equal("no button calls playBtnScript", Run("click playBtnScript"));
		Assert.Equal("no toggle soundOn", Run("toggle soundOn on"));
		Assert.Equal("no key Space", Run("key Space"));
		Assert.Equal("run takes a number", Run("run"));
		Assert.StartsWith("unknown command", Run("fly"));
	}
}
