/*
 * Runs a boss fight's flow: an intro sequence scripted against introTime, then active play, then
 * an end screen once enemyHealth reaches zero. Projectiles report hits through DamageTarget. The
 * intro moves the player and camera with iTween and uses CameraController coroutines. Music starts
 * either at once, when the intro is skipped, or from the boss-name coroutine. Music fades out
 * after the boss dies, and OnGUI shows the difficulty label or the end message.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
	
	private static GameManager instance;
	private static GameObject container;
	public CameraController camera1;
	public GameObject player;
	public GameObject target;
	public Player playerscript;
	public int enemyHealth;
	private float introTime;
	private int introStage;
	private float timeSinceEnd;
	private GameObject music;
	private float musicVol = 1.0f;
	private bool fading;
	
	public enum gameState {
		stateIntro = 0,
		stateActive = 1
	}
	public int state;
	
	/// <summary>
	/// Returns the cached instance, or creates a new GameObject named GameManager carrying this
	/// component and caches that.
	/// </summary>
	public static GameManager GetInstance() {
		if (!instance) {
			container = new GameObject();
			container.name = "GameManager";
			instance = container.AddComponent(typeof(GameManager)) as GameManager;
		}
		
		return instance;
	}
	
	void Start() {
		
		if(!DifficultyManager.GetInstance().skipIntro)
			state = (int) gameState.stateIntro;
		else {
			state = (int) gameState.stateActive;
			// With the intro skipped, nothing else would start the music; otherwise showBossName
			// starts it.
			startMusic();	
		}
		
		camera1 = (CameraController) Camera.mainCamera.GetComponent("CameraController");
		
		player = GameObject.Find("playership");
		target = GameObject.Find("badtower");
		
		playerscript = GameObject.Find("PlayerController").GetComponent<Player>();
		
		introTime = 0;
		
		if (state == (int) gameState.stateIntro) {
			// The player starts far back at z -900 for the intro fly-in, which eases the player to
			// z -50.
			player.transform.position = new Vector3(54,65,-900);
			introStage = 0;
		}
		
		enemyHealth = 750;
	}
	
	void OnGUI() {
		if (enemyHealth <= 0) {
			// OnGUI runs for several events per frame, so the timer advances on Repaint alone.
			if (Event.current.type == EventType.Repaint)
				timeSinceEnd += Time.deltaTime;
			
			if (timeSinceEnd > 18) {
				if (playerscript.timesHit > 0) {
					GUI.Box(new Rect(Screen.width/2f - 400/2, Screen.height-85, 400, 40), "Thanks for Playing!\nTry and see if you can do it again without being hit!");
					
					if (GUI.Button(new Rect((Screen.width/2f)-50,(Screen.height-85)+45,100,25), "Back to Menu")) {
						// Time.timeScale is reset before loading the menu because Update stops
						// forcing it to 1 once the enemy is dead.
						Time.timeScale = 1;
						Application.LoadLevel(0);
					}
				} else {
					if (DifficultyManager.GetInstance().gameDifficulty < 3)
						GUI.Box(new Rect(Screen.width/2f - 400/2, Screen.height-85-15, 400, 55), "Great Job!\nYou cleared this difficulty without being hit!\nSee if you can do it on a higher difficulty level!");
					else
						GUI.Box(new Rect(Screen.width/2f - 400/2, Screen.height-85-15, 400, 55), "Flawless!\nYou beat the hardest difficulty without a single mistake!\nYou really are amazing!");
					
					if (GUI.Button(new Rect((Screen.width/2f)-50,(Screen.height-85)+50,100,25), "Back to Menu")) {
						Time.timeScale = 1;
						Application.LoadLevel(0);
					}
				}
			}
			
		} else if (state == (int) gameState.stateActive) {
			switch(DifficultyManager.GetInstance().gameDifficulty){
			case 0:
				GUI.Box(new Rect(Screen.width - 135, 10, 125, (25)), "Easy Difficulty");
				break;
			case 1:
				GUI.Box(new Rect(Screen.width - 135, 10, 125, (25)), "Normal Difficulty");
				break;
			case 2:
				GUI.Box(new Rect(Screen.width - 135, 10, 125, (25)), "Hard Difficulty");
				break;
			case 3:
				GUI.Box(new Rect(Screen.width - 135, 10, 125, (25)), "Lunatic Difficulty");
				break;
			default:
				GUI.Box(new Rect(Screen.width - 135, 10, 125, (25)), "Unknown Difficulty");
				break;
			}	
		}
	}
	
	public void DamageTarget(int damage) {
		enemyHealth -= damage;
	}
	
	public void startMusic() {
		music = (GameObject)Instantiate(Resources.Load("Music"),Vector3.zero, Quaternion.identity);
	}
	
	/// <summary>
	/// Runs one step per frame by restarting itself, lowering musicVol by deltaTime/10, so a full
	/// fade from 1 takes about 10 s; fading is never cleared, so Update starts it only once.
	/// </summary>
	private IEnumerator fadeMusic() {
		fading = true;
		if(music)
			music.audio.volume = musicVol;
		yield return null;
		musicVol -= Time.deltaTime/10;
		if(musicVol < 0)
			musicVol = 0;
		else
			StartCoroutine(fadeMusic());
	}
	
	void Update() {
		
		if (state == (int) gameState.stateIntro) {
			
			// iTween calls in this block are made again on every intro frame.
			camera1.height = 130;
			iTween.MoveTo(player, iTween.Hash("z", -50, "time", 18f, "easetype", "easeOutSine", "name", "player"));
			
			// Only stages 0 and 1 track the player; from stage 2 on, the iTween moves below take
			// over the camera.
			if (introStage < 2)
				camera1.FollowPlayerOnly();
			
			// Each stage check also tests the current stage, so every event fires once even though
			// introTime keeps passing its threshold.
			if (introTime > 2 && introStage == 0) {
				Instantiate(Resources.Load("WarningSound"),Vector3.zero, Quaternion.identity);
				StartCoroutine(camera1.flashWarning(3));
				introStage = 1;
			}
			
			if (introTime > 6 && introStage == 1) {
				StartCoroutine(camera1.showBossName(4.5f));
				introStage = 2;
			}
			
			if (introStage == 2) {
				iTween.RotateTo(camera1.gameObject, iTween.Hash("x", -20, "easetype", "easeOutQuint", "time", 6));
				iTween.MoveTo(camera1.gameObject, iTween.Hash("position", new Vector3(54,20,-60), "easetype", "easeOutQuint", "time", 4));
			}
			
			if (introTime > 13 && introStage == 2) {
				introStage = 3;
			}
			
			if (introStage == 3) {
				
				Vector3 midpoint;

				// Uses the player's x at height 200 and z -50, where the fly-in ends, so the
				// camera aims between the player's final spot and the target.
				midpoint = (target.transform.position + new Vector3(player.transform.position.x, 200, -50)) * 0.5f;

				midpoint.y = 200;

				iTween.RotateTo(camera1.gameObject, iTween.Hash("x", 90, "easetype", "easeOutQuint", "time", 4));
				iTween.MoveTo(camera1.gameObject, iTween.Hash("position", midpoint, "easetype", "easeOutQuint", "time", 4, "name", "cammove"));

				
			}
			
			
			// After 17.5 s, control passes to active play: the camera's own follow height is
			// restored, and the named player and camera tweens are stopped so they stop fighting
			// that follow.
			if (introTime > 17.5) {
				state = (int) gameState.stateActive;
				camera1.height = 200;
				iTween.StopByName(player, "player");
				iTween.StopByName(camera1.gameObject, "cammove");
			}	
			
			introTime += Time.deltaTime;
			
		} 
		
		if(enemyHealth <=0 && !fading) {
			StartCoroutine(fadeMusic());
		}
		
		// Time.timeScale is only forced to 1 while the enemy is alive; after the enemy dies, this
		// code leaves it alone.
		if(enemyHealth > 0)
			Time.timeScale = 1;
		
	}
	
}
