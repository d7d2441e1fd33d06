/*
 * Drives the game's scenes through the Engine class. Each test registers the editor setup and
 * starts a scene. It then sets input through Engine's mouse, axes, buttons and click fields and
 * advances time with Step for one frame or Run for seconds. Last, it checks found objects, drawn
 * GUI lines, textures or component fields. Fight stores the DifficultyManager choices between
 * Start and the first Step, and Watch swaps a prefab's factory to record what later gets built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Menu, intro, fight, HUD and end screen, through the example's scenes as the program joins them.
public class GameTests {

	/// <summary>
	/// Registration comes before Start, and the single Step runs the scene's first frame, so its
	/// objects and GUI lines exist when the test looks.
	/// </summary>
	static void Open(int scene) {
		Editor.Register();
		Engine.Start(scene);
		Engine.Step();
	}

	// The fight as the menu leaves it: the difficulty and both options stored before its first frame.
	static GameManager Fight(int difficulty, bool skipIntro = true, bool autoAim = false) {
		Editor.Register();
		Engine.Start(1);
		DifficultyManager dm = DifficultyManager.GetInstance();
		dm.gameDifficulty = difficulty;
		dm.skipIntro = skipIntro;
		dm.autoAim = autoAim;
		// The three settings are written before this first frame, so the fight's first update
		// already sees them.
		Engine.Step();
		return GameManager.GetInstance();
	}

	// Every object made from that prefab from now on.
	static List<GameObject> Watch(string prefab) {
		List<GameObject> made = new List<GameObject>();
		// The previous factory is captured before being replaced, so the wrapper still builds the
		// real object. Watching one prefab twice chains wrappers and fills both lists.
		Func<GameObject> build = Engine.Prefabs[prefab];
		Engine.Prefabs[prefab] = () => {
			GameObject o = build();
			made.Add(o);
			return o;
		};
		return made;
	}

	static void Click(string text) {
		Engine.Click = text;
		// The first frame delivers the click to the GUI; the second lets its effect, such as a
		// toggle or a scene load, show in state and drawing.
		Engine.Step();
		Engine.Step();
	}

	/// <summary>
	/// Both properties look the object up on every read, so they follow objects recreated by a
	/// scene load.
	/// </summary>
	static GameObject Ship { get { return GameObject.Find("playership"); } }
	static Player PlayerScript { get { return GameObject.Find("PlayerController").GetComponent<Player>(); } }

	// Out of reach of the tower's first-phase bullets (about 200 units).
	static readonly Vector3 corner = new Vector3(-100, 65, -120);

	static float Yaw(Quaternion rotation) {
		Vector3 forward = rotation * new Vector3(0, 0, 1);
		// Heading about the vertical axis, measured from +z toward +x: forward (0,0,1) gives 0 and
		// forward (1,0,0) gives Atan2(1,0), which is 90 degrees.
		return MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI;
	}

	[Fact]
	public void MenuStoresTheChoicesLoadsTheFightAndKeepsThemOnReturn() {
		Open(0);
		Click("Skip Intro");
		Click("Enable Automatic Aiming");
		Engine.Click = "Hard";
		Engine.Step();
		DifficultyManager dm = DifficultyManager.GetInstance();
		Assert.Equal(2, dm.gameDifficulty);
		Assert.True(dm.autoAim);
		Assert.True(dm.skipIntro);
		Assert.NotNull(GameObject.Find("badtower"));
		// Going back to the menu and stepping twice lets it draw its toggles, which must still
		// show the stored choices.
		Application.LoadLevel(0);
		Engine.Step();
		Engine.Step();
		Assert.Contains("[Toggle on] Skip Intro", Engine.Drawn);
		Assert.Contains("[Toggle on] Enable Automatic Aiming", Engine.Drawn);
	}

	[Fact]
	public void IntroFliesTheShipInWithWarningAndMusicThenTurnsActive() {
		GameManager gm = Fight(1, skipIntro: false);
		Assert.Equal(-900, Ship.transform.position.z);
		// Timings are bracketed: the warning texture appears between 1.9 and 2.3 seconds, music
		// between 7.9 and 8.2, and the active state between 17.4 and 17.6.
		Engine.Run(1.9f);
		Assert.False(Engine.Textures.ContainsKey("warning"));
		Engine.Run(0.4f);
		Assert.True(Engine.Textures["warning"] > 0);
		Engine.Run(5.6f);
		Assert.Null(GameObject.Find("Music(Clone)"));
		Engine.Run(0.3f);
		Assert.NotNull(GameObject.Find("Music(Clone)"));
		Engine.Run(9.2f);
		Assert.Equal(0, gm.state);
		Engine.Run(0.2f);
		Assert.Equal(1, gm.state);
		Assert.InRange(Ship.transform.position.z, -51.5f, -48.5f);
	}

	[Fact]
	public void SkipIntroStartsTheFightActiveWithMusic() {
		GameManager gm = Fight(1);
		Assert.Equal(1, gm.state);
		Assert.Equal(-50, Ship.transform.position.z);
		Assert.NotNull(GameObject.Find("Music(Clone)"));
	}

	[Fact]
	public void AxesMoveTheShipAtItsSpeedUpToTheArenasEdges() {
		Fight(1);
		Engine.Axes["Horizontal"] = 1;
		Engine.Run(1);
		// Starting from x 54, one second of full right axis must move about 40 units.
		Assert.InRange(Ship.transform.position.x, 54 + 39f, 54 + 41f);
		Engine.Axes["Vertical"] = -1;
		Engine.Run(10);
		// Ten seconds is long enough to hit the limits, so the edges are x 210 and z -120, and
		// later x -100 and z 160.
		Assert.Equal(210, Ship.transform.position.x);
		Assert.Equal(-120, Ship.transform.position.z);
		Engine.Axes["Horizontal"] = -1;
		Engine.Axes["Vertical"] = 1;
		Engine.Run(15);
		Assert.Equal(-100, Ship.transform.position.x);
		Assert.Equal(160, Ship.transform.position.z);
	}

	[Fact]
	public void TheShipTurnsTowardThePointUnderTheMouse() {
		Fight(1);
		Engine.Mouse = new Vector3(1024, 384, 0);
		Engine.Run(3);
		// The camera looks straight down from (54, 200, 5), 135 above the ship's plane, with a 60 degree field of view.
		float across = 135 * MathF.Tan(MathF.PI / 6) * 1024 / 768;
		// With the mouse at the right edge, mid height, across is about 135 * 0.577 * 1.333, or
		// 103.9. The ship sits 55 units behind the camera's z, so the heading is Atan2(103.9, 55),
		// about 62 degrees.
		Assert.InRange(Yaw(Ship.transform.rotation), MathF.Atan2(across, 55) * 180 / MathF.PI - 1, MathF.Atan2(across, 55) * 180 / MathF.PI + 1);
	}

	[Fact]
	public void AutomaticAimingTurnsTheShipTowardTheTowerTop() {
		Fight(1, autoAim: true);
		Ship.transform.position = new Vector3(154, 65, -50);
		Engine.Run(3);
		// From (154, -50) the tower top lies 100 to the left and 110 ahead, giving Atan2(-100,
		// 110), about -42 degrees.
		Assert.InRange(Yaw(Ship.transform.rotation), MathF.Atan2(-100, 110) * 180 / MathF.PI - 1, MathF.Atan2(-100, 110) * 180 / MathF.PI + 1);
	}

	[Fact]
	public void Fire1ShootsEveryThreeTenthsFromTheGunsInTurnAndEachHitCostsTheBossOne() {
		GameManager gm = Fight(1, autoAim: true);
		List<GameObject> shots = Watch("PlayerShot");
		Engine.Buttons.Add("Fire1");
		Engine.Run(1);
		Engine.Buttons.Remove("Fire1");
		// Firing at 0, 0.3, 0.6 and 0.9 seconds makes four shots. Their x offsets cycle through
		// three guns and wrap back to the first.
		Assert.Equal(4, shots.Count);
		Assert.Equal(new float[] { -2, 0, 2, -2 }, shots.ConvertAll(s => MathF.Round(s.transform.position.x - 54)));
		Engine.Run(1.5f);
		// The extra 1.5 seconds lets all four shots reach the tower: 750 - 4 = 746.
		Assert.Equal(746, gm.enemyHealth);
	}

	[Fact]
	public void ATowerBulletCountsOneHitNoneMoreForTwoSecondsAndClearsTheBullets() {
		Fight(1);
		Engine.Run(2.1f);
		Ship.transform.position = corner;
		BulletManager bm = BulletManager.GetInstance();
		// The big bullet starts 250 units away, beyond the corner's range, so it survives long
		// enough to check that the hit clears bullets only within the next 1.1 seconds.
		bm.CreateBullet("TowerBasicBig", corner + new Vector3(0, 0, 250), Quaternion.identity, 0, 10);
		bm.CreateBullet("TowerBasic", corner, Quaternion.identity, 0, 10);
		Engine.Step();
		Assert.Equal(1, PlayerScript.timesHit);
		Assert.NotNull(GameObject.Find("TowerBasicBig(Clone)"));
		Engine.Run(1.1f);
		Assert.Null(GameObject.Find("TowerBasicBig(Clone)"));
		bm.CreateBullet("TowerBasic", corner, Quaternion.identity, 0, 10);
		Engine.Step();
		// About 1.1 seconds after the first hit the ship still takes no hit; after about 2.1
		// seconds it counts again.
		Assert.Equal(1, PlayerScript.timesHit);
		Engine.Run(1);
		bm.CreateBullet("TowerBasic", corner, Quaternion.identity, 0, 10);
		Engine.Step();
		Assert.Equal(2, PlayerScript.timesHit);
	}

	[Fact]
	public void TheBossGoesThroughItsPhasesByHealthAndDies() {
		GameManager gm = Fight(1);
		List<GameObject> bullets = Watch("TowerBasic");
		List<GameObject> lasers = Watch("TowerLaser");
		Engine.Run(2);
		// At full health every basic bullet is 70 or slower; at 620 the newest moves at 100.
		Assert.True(bullets.Count > 0 && bullets.TrueForAll(b => b.GetComponent<TowerBulletBasic>().speed <= 70));
		gm.enemyHealth = 620;
		Engine.Run(2);
		Assert.Equal(100, bullets[bullets.Count - 1].GetComponent<TowerBulletBasic>().speed);
		gm.enemyHealth = 520;
		Engine.Run(1);
		Assert.Empty(lasers);
		Engine.Run(3);
		// At 520 the lasers come between one and four seconds later, one per gun, in gun order.
		Assert.Equal(new string[] { "Gun1", "Gun2", "Gun3", "Gun4" }, lasers.ConvertAll(l => l.transform.parent.gameObject.name));

		gm.enemyHealth = 290;
		Engine.Run(1.5f);
		GameObject flybit = GameObject.Find("badtower_flybit(Clone)");
		Assert.Null(GameObject.Find("badtower"));
		Assert.NotNull(flybit);
		Assert.Same(flybit, Camera.main.GetComponent<CameraController>().target);
		// A destroyed object compares as false, so every laser was removed when the tower changed
		// form.
		Assert.True(lasers.TrueForAll(l => !l));
		Engine.Run(9);
		Assert.Null(GameObject.Find("SpikeCollider(Clone)"));
		Engine.Run(1);
		Assert.NotNull(GameObject.Find("SpikeCollider(Clone)"));

		gm.enemyHealth = 0;
		Engine.Step();
		// At zero health time runs at half speed until the flybit is gone, then returns to 1.
		Assert.Equal(0.5f, Time.timeScale);
		Engine.Run(17);
		Assert.False(flybit);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheLaserWidensAfterThreeSecondsDamagesOnlyAboveTwentyAndShrinksWhenOff() {
		Fight(1);
		Ship.transform.position = corner;
		GameObject laser = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("TowerLaser"), corner - new Vector3(0, 0, 10), Quaternion.identity);
		LineRenderer line = laser.GetComponent<LineRenderer>();
		Engine.Run(2.9f);
		Assert.Equal(2, line.startWidth);
		Engine.Run(1.6f);
		Assert.InRange(line.startWidth, 16, 18);
		Assert.Equal(0, PlayerScript.timesHit);
		Engine.Run(1);
		// Width passes 2 after three seconds, and a hit only counts once it exceeds 20: none at
		// 4.5 seconds, one by 5.5.
		Assert.Equal(1, PlayerScript.timesHit);
		Engine.Run(1);
		Assert.Equal(30, line.startWidth);
		laser.SendMessage("SetStatus", false);
		Engine.Run(2.7f);
		Assert.Equal(2, line.startWidth);
	}

	[Theory]
	[InlineData(2, 1, "Normal Difficulty", "Thanks for Playing!")]
	[InlineData(0, 2, "Hard Difficulty", "Great Job!")]
	[InlineData(0, 3, "Lunatic Difficulty", "Flawless!")]
	public void TheHudShowsHealthHitsAndDifficultyThenTheEndMessageLeadsBackToTheMenu(int hits, int difficulty, string label, string message) {
		GameManager gm = Fight(difficulty);
		// Each row pairs a final hit count with a difficulty index and the expected label and end
		// message.
		Assert.Equal(new string[] { "[Box] Boss Health: 750", "[Box] " + label }, Engine.Drawn);
		PlayerScript.timesHit = 3;
		Engine.Step();
		Assert.Contains("[Box] Times Hit: 3", Engine.Drawn);
		gm.enemyHealth = 0;
		Engine.Run(30);
		PlayerScript.timesHit = hits;
		Engine.Step();
		Assert.Contains(Engine.Drawn, item => item.StartsWith("[Box] " + message));
		Assert.DoesNotContain(Engine.Drawn, item => item.StartsWith("[Box] Boss Health"));
		Click("Back to Menu");
		Assert.Contains("[Box] Select a Difficulty", Engine.Drawn);
	}

	[Fact]
	public void TheCameraHangsOverTheMidpointAndKeepsTheTargetsLastPositionOnceItIsGone() {
		Fight(1);
		Camera camera = Camera.main;
		Assert.Equal(new Vector3(54, 200, 5), camera.transform.position);
		UnityEngine.Object.Destroy(camera.GetComponent<CameraController>().target);
		Ship.transform.position = new Vector3(154, 65, -50);
		Engine.Run(0.1f);
		// The camera sits at the midpoint of ship and target: (154 + 54) / 2 = 104, and z (-50 +
		// 60) / 2 = 5. This shows the target's last position is still used.
		Assert.Equal(new Vector3(104, 200, 5), camera.transform.position);
	}

	[Fact]
	public void TemporaryObjectRemovesItselfAfterItsLife() {
		Open(0);
		GameObject blast = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Detonator-Simple"), Vector3.zero, Quaternion.identity);
		Engine.Run(4.9f);
		Assert.True(blast);
		// The effect is still alive at 4.9 seconds and gone by 5.2.
		Engine.Run(0.3f);
		Assert.False(blast);
	}

	[Fact]
	public void TowerSpinTurnsTheMenuTowersTop() {
		Open(0);
		Engine.Run(10);
		// Ten seconds at 0.18 radians per second turns the top 1.8 radians, about 103 degrees.
		Assert.InRange(Yaw(GameObject.Find("TowerTop").transform.rotation), 0.18f * 10 * 180 / MathF.PI - 1, 0.18f * 10 * 180 / MathF.PI + 1);
	}

	[Fact]
	public void TheSampleButtonOpensTheITweenSite() {
		Open(2);
		StringWriter printed = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(printed);
		Engine.Click = "http://itween.pixelplacement.com";
		Engine.Step();
		// Console output is restored before the assertion, so a failing check still reports
		// normally.
		Console.SetOut(console);
		Assert.Contains("OpenURL http://itween.pixelplacement.com", printed.ToString());
	}
}
