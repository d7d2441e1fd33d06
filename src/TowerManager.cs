/*
 * Runs a boss tower fight in three phases: Update spins the tower top every frame and moves
 * between phases as GameManager.enemyHealth falls, while coroutines fire bullet patterns through
 * BulletManager. Each attack coroutine waits, then starts a fresh copy of itself, looping until a
 * health or phase check stops it. The order is Phase1, MidPhase at health 525 or less, Phase2 once
 * the spin winds down, Phase3Start below 300 (which swaps in a flying model and starts Phase3 and
 * Phase3Shots), and Dying at zero. Update and these coroutines share activephase, subphase,
 * spinspeed and firePhase.
 */
using UnityEngine;
using System.Collections;

public class TowerManager : MonoBehaviour {
	
	/// <summary>
	/// Tower parts located by scene path in Start and re-found on the replacement model in
	/// Phase3Start; the coroutines spawn bullets and effects at their positions.
	/// </summary>
	private GameObject towerTop;
	private GameObject towerGun1;
	private GameObject towerGun2;
	private GameObject towerGun3;
	private GameObject towerGun4;
	private GameObject player;
	/// <summary>
	/// Laser objects created on the first Phase2 pass and destroyed by Phase3Start.
	/// </summary>
	private GameObject laser1;
	private GameObject laser2;
	private GameObject laser3;
	private GameObject laser4;
	/// <summary>
	/// Created by Phase3Start right after it sets subphase to 1; Dying requires subphase 1, so this
	/// exists whenever Dying sends it Destroy.
	/// </summary>
	private GameObject spikeCollider;
	private GameObject newtower;
	private BulletManager bm;
	private GameManager gm;
	
	/// <summary>
	/// Spin rate shared by Update (raises it, capped at 20), MidPhase (lowers it below zero to end
	/// phase 1) and Phase1 (faster spin gives shorter delays and faster shots).
	/// </summary>
	private float spinspeed = 0.6f;
	private float direction = 1f;
	private float turntimer;
	
	private bool isActive;
	/// <summary>
	/// 0 before the fight, 1 through Phase1 and MidPhase, 2 in Phase2, 3 from Phase3Start on, and 4
	/// once Dying is started, which keeps Update from starting it again.
	/// </summary>
	private int activephase;
	/// <summary>
	/// Reset to 0 at each phase change and set to 1 by a one-time event: the mid-health burst in
	/// Phase1, laser creation in Phase2, the spike collider in Phase3Start.
	/// </summary>
	private int subphase;
	private int difficulty;
	/// <summary>
	/// Counts volleys toward the next big-bullet salvo; Phase1, Phase2 and Phase3 all use it and it
	/// is reset only when a salvo fires, so a count carries across phase changes.
	/// </summary>
	private int firePhase;
	private int firePhase2;
	private bool laserstate = true;
	
	void Start(){
		
		// Paths start at the scene root, so the tower must be a root object named badtower with
		// this hierarchy; Find leaves the field null if a path does not match.
		towerTop = GameObject.Find("/badtower/TowerArmature/TowerTop");
		towerGun1 = GameObject.Find("/badtower/TowerArmature/TowerTop/Gun1");
		towerGun2 = GameObject.Find("/badtower/TowerArmature/TowerTop/Gun2");
		towerGun3 = GameObject.Find("/badtower/TowerArmature/TowerTop/Gun3");
		towerGun4 = GameObject.Find("/badtower/TowerArmature/TowerTop/Gun4");
		bm = BulletManager.GetInstance();
		gm = GameManager.GetInstance();
		player = GameObject.Find("playership");
		// Read once, so later changes to the setting do not reach this fight; the branches below
		// handle values 0 to 3.
		difficulty = DifficultyManager.GetInstance().gameDifficulty;
	}
	
	public IEnumerator Phase1(){
		
		// diffmod falls 0.25 per difficulty step (1, 0.75, 0.5, 0.25 for 0 to 3), and the delay
		// shrinks as spin grows, down to a floor: at difficulty 1 and spinspeed 5, 0.75 - 1 =
		// -0.25 is raised to 0.2 + 0.4 * 0.75 = 0.5 seconds.
		float diffmod = 1f-0.25f*difficulty;
		float yieldtime = diffmod-spinspeed/5f;
		
		switch(subphase){
		
		case 0:
			if(yieldtime < 0.2f+0.4f*diffmod){
				yieldtime = 0.2f+0.4f*diffmod;
			}
			if(difficulty == 3){
				yieldtime = 0.15f;
			}
			break;
		
		// After the burst the floor halves, and difficulty 3 fires every 0.08 seconds.
		case 1:
			if(yieldtime < 0.1f+0.2f*diffmod){
				yieldtime = 0.1f+0.2f*diffmod;
			}
			if(difficulty == 3){
				yieldtime = 0.08f;
			}
			break;
		}
		
		yield return new WaitForSeconds(yieldtime);
		
		// Faster spin gives faster shots, up to 70; spinspeed 3 gives 50, and subphase 1 fixes the
		// speed at 100.
		float shotspeed = 20f+spinspeed*10f;
		if(shotspeed > 70){
			shotspeed = 70;
		}
		if(subphase == 1){
			shotspeed = 100f;
		}
		
		// Life is scaled so speed times life stays 200: speed 70 lasts about 2.86, speed 100 lasts
		// 2.
		float life = 200f/shotspeed;
		
		bm.CreateBullet("TowerBasic", towerGun1.transform.position, towerGun1.transform.rotation, shotspeed ,life);
		bm.CreateBullet("TowerBasic", towerGun2.transform.position, towerGun2.transform.rotation, shotspeed ,life);
		bm.CreateBullet("TowerBasic", towerGun3.transform.position, towerGun3.transform.rotation, shotspeed ,life);
		bm.CreateBullet("TowerBasic", towerGun4.transform.position, towerGun4.transform.rotation, shotspeed ,life);
		Instantiate(Resources.Load("TowerShotSound"), Vector3.zero, Quaternion.identity);
		firePhase++;
		
		// On the fourth volley after the last salvo, once health is under 700 and difficulty is 2
		// or more, a big half-speed, double-life bullet fires from world height 62 over the tower
		// centre, aimed from the tower-to-player line with a fixed yaw offset.
		if(gm.enemyHealth < 700 && firePhase > 3 && difficulty>1){
			
			Vector3 towertoppos = new Vector3(towerTop.transform.position.x, 62, towerTop.transform.position.z);
			Quaternion fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) *  Quaternion.Euler(new Vector3 (0,-90,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, shotspeed/2f ,life*2);
			
			// Difficulty 3 adds two more at 30 degrees either side of the first, since -60 and
			// -120 bracket -90.
			if(difficulty==3){
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) *  Quaternion.Euler(new Vector3 (0,-60,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, shotspeed/2f ,life*2);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) *  Quaternion.Euler(new Vector3 (0,-120,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, shotspeed/2f ,life*2);
			}
			
			firePhase = 0;
		}
				
		// Runs once, since it moves subphase to 1; because Phase1 only continues above 525, it
		// fires when health is 625 or less but still above 525, adding 5 to spinspeed.
		if(gm.enemyHealth > 500 && gm.enemyHealth <= 625 && subphase == 0){
			Instantiate(Resources.Load("Detonator-Insanity"), towerGun1.transform.position, Quaternion.identity);
			Instantiate(Resources.Load("Detonator-Insanity"), towerGun2.transform.position, Quaternion.identity);
			Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
			Instantiate(Resources.Load("Detonator-Insanity"), towerGun4.transform.position, Quaternion.identity);
			spinspeed += 5f;
			subphase++;
		}
		
		// The two checks are exclusive, so exactly one coroutine follows this one.
		if(gm.enemyHealth > 525){
			StartCoroutine(Phase1());
		}
		
		if(gm.enemyHealth <= 525){
			StartCoroutine(MidPhase());
		}
	}
	
	/// <summary>
	/// Lowers the spin by 5 per second while Update still adds 0.2 per second in phase 1, a net
	/// fall of 4.8 per second; spinspeed 10 reaches zero in about 2.1 seconds, and Phase2 starts
	/// only then.
	/// </summary>
	public IEnumerator MidPhase(){
		spinspeed += -5f*Time.deltaTime;
		yield return null;
		if(spinspeed<0 && activephase == 1){
			spinspeed = 0;
			activephase = 2;
			subphase = 0;
			StartCoroutine(Phase2());
		}else{
			StartCoroutine(MidPhase());
		}
	}
	
	public IEnumerator Phase2(){
		
		// Runs only on the first pass: four lasers are attached to the guns at zero local offset
		// and rotation so they follow the spinning top.
		if(subphase == 0){
			
			laser1 = (GameObject)Instantiate(Resources.Load("TowerLaser"), Vector3.zero, Quaternion.identity);
			laser1.transform.parent = towerGun1.transform;
			laser1.transform.localScale = new Vector3(1f,1f,1f);
			laser1.transform.localPosition = new Vector3(0f,0f,0f);
			laser1.transform.localRotation = Quaternion.identity;
			
			laser2 = (GameObject)Instantiate(Resources.Load("TowerLaser"), Vector3.zero, Quaternion.identity);
			laser2.transform.parent = towerGun2.transform;
			laser2.transform.localScale = new Vector3(1f,1f,1f);
			laser2.transform.localPosition = new Vector3(0f,0f,0f);
			laser2.transform.localRotation = Quaternion.identity;
			
			laser3 = (GameObject)Instantiate(Resources.Load("TowerLaser"), Vector3.zero, Quaternion.identity);
			laser3.transform.parent = towerGun3.transform;
			laser3.transform.localScale = new Vector3(1f,1f,1f);
			laser3.transform.localPosition = new Vector3(0f,0f,0f);
			laser3.transform.localRotation = Quaternion.identity;
			
			laser4 = (GameObject)Instantiate(Resources.Load("TowerLaser"), Vector3.zero, Quaternion.identity);
			laser4.transform.parent = towerGun4.transform;
			laser4.transform.localScale = new Vector3(1f,1f,1f);
			laser4.transform.localPosition = new Vector3(0f,0f,0f);
			laser4.transform.localRotation = Quaternion.identity;
			
			Instantiate(Resources.Load("LaserSound"), Vector3.zero, Quaternion.identity);
			
			subphase = 1;
		}
		
		float shotspeed = 40f;
		if(difficulty == 3){
			shotspeed = 60f;
		}
		
		// At difficulty 1 and above each gun fires two bullets, aimed from the gun toward the
		// tower centre and turned 55 and 125 degrees about the vertical axis; difficulty 0 skips
		// these.
		if(difficulty>0){
		
			Vector3 gunaim = towerTop.transform.position-towerGun1.transform.position;
			
			Quaternion aimat = Quaternion.LookRotation(Quaternion.Euler (0,-55,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun1.transform.position, aimat, shotspeed , 10f);
			
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-125,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun1.transform.position, aimat, shotspeed , 10f);
			
			gunaim = towerTop.transform.position-towerGun2.transform.position;
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-55,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun2.transform.position, aimat, shotspeed , 10f);
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-125,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun2.transform.position, aimat, shotspeed , 10f);
			
			gunaim = towerTop.transform.position-towerGun3.transform.position;
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-55,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun3.transform.position, aimat, shotspeed , 10f);
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-125,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun3.transform.position, aimat, shotspeed , 10f);
			
			gunaim = towerTop.transform.position-towerGun4.transform.position;
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-55,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun4.transform.position, aimat, shotspeed , 10f);
			aimat = Quaternion.LookRotation(Quaternion.Euler (0,-125,0) * gunaim);
			bm.CreateBullet("TowerBasic", towerGun4.transform.position, aimat, shotspeed , 10f);
			
			Instantiate(Resources.Load("TowerShotSound"), Vector3.zero, Quaternion.identity);
		
		}
		
		firePhase++;
			
		// Difficulty 3 fires an eight-bullet ring at 45-degree steps around the tower-to-player
		// direction every fourth pass.
		if(difficulty == 3 && firePhase > 3){
			
			Vector3 towertoppos = new Vector3(towerTop.transform.position.x, 62, towerTop.transform.position.z);
			Quaternion fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) *  Quaternion.Euler(new Vector3 (0,0,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,45,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,90,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,135,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,180,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,225,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,270,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,315,0));
			bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
			firePhase = 0;
		}
		
		firePhase2++;
			
		// Every fifth pass at difficulty 3 the lasers alternate; laserstate starts true, so the
		// first toggle sends SetStatus(true) and the next sends false.
		if(difficulty == 3 && firePhase2 > 4){
			
			if(laserstate==false){
				laser1.SendMessage("SetStatus", false);
				laser2.SendMessage("SetStatus", false);
				laser3.SendMessage("SetStatus", false);
				laser4.SendMessage("SetStatus", false);
			}else{
				laser1.SendMessage("SetStatus", true);
				laser2.SendMessage("SetStatus", true);
				laser3.SendMessage("SetStatus", true);
				laser4.SendMessage("SetStatus", true);
			}
			
			laserstate = !laserstate;
			
			firePhase2 = 0;
		}
		
		// The delay shrinks as the boss loses health: 525 gives 2.75 seconds, 400 gives 1.5, 300
		// gives 0.5; difficulty 3 always uses 0.5.
		float yieldtime = (gm.enemyHealth-300f)/100f+0.5f;
		if(difficulty == 3){
			yieldtime = 0.5f;
		}
		
		yield return new WaitForSeconds(yieldtime);
		
		if(activephase == 2){
			StartCoroutine(Phase2());
		}
		
	}
	
	
	public IEnumerator Phase3Start(){
		
		// Set before the first yield, so Update's health check does not start this again next
		// frame and the Phase2 loop stops at its next check.
		activephase = 3;
		subphase = 0;
		
		// The lasers exist only if Phase2 ran its first pass; the first one stands for all four.
		if(laser1){
			Destroy(laser1);
			Destroy(laser2);
			Destroy(laser3);
			Destroy(laser4);
		}
		
		iTween.RotateTo(towerTop, iTween.Hash("x", 0f,"islocal", true));
		
		GameObject oldtower = GameObject.Find("/badtower");
		Instantiate(Resources.Load("Detonator-MushroomCloud"), oldtower.transform.position, Quaternion.identity);
		
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun1.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun4.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.5f);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun2.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.5f);
		Instantiate(Resources.Load("Detonator-Insanity"), towerTop.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);

		Vector3 oldposition = oldtower.transform.position;
		Destroy(oldtower);
	
		newtower = (GameObject)Instantiate(Resources.Load("badtower_flybit"), oldposition, Quaternion.identity);
		GameObject deadtower = (GameObject)Instantiate(Resources.Load("badtower_dead"), oldposition, Quaternion.identity);
		
		CameraController camera = Camera.mainCamera.gameObject.GetComponent<CameraController>();
		camera.ChangeTargetObject(newtower);
		
		
		
		newtower.transform.localScale = new Vector3(3f,3f,3f);
		deadtower.transform.localScale = new Vector3(3f,3f,3f);
		
		// Instantiate names copies with a (Clone) suffix, so the parts are re-found under that
		// root name and every gun reference now points at the flying model.
		towerTop = GameObject.Find("/badtower_flybit(Clone)/TowerArmature/TowerTop");
		towerGun1 = GameObject.Find("/badtower_flybit(Clone)/TowerArmature/TowerTop/Gun1");
		towerGun2 = GameObject.Find("/badtower_flybit(Clone)/TowerArmature/TowerTop/Gun2");
		towerGun3 = GameObject.Find("/badtower_flybit(Clone)/TowerArmature/TowerTop/Gun3");
		towerGun4 = GameObject.Find("/badtower_flybit(Clone)/TowerArmature/TowerTop/Gun4");
		
		towerTop.tag = "Enemy";
		SphereCollider sc = towerTop.AddComponent<SphereCollider>();
		sc.radius = 1.5f;
		sc.isTrigger = true;
		
		// For ten seconds no attack coroutine runs; subphase becomes 1 only afterward, and
		// Update's Dying check waits for it.
		yield return new WaitForSeconds(10f);
		
		subphase = 1;
		spikeCollider = (GameObject)Instantiate(Resources.Load("SpikeCollider"), Vector3.zero, Quaternion.identity);
		spikeCollider.transform.parent = towerTop.transform;
		spikeCollider.transform.localPosition = Vector3.zero;
		spikeCollider.transform.localScale = new Vector3(1,1,1);
		
		StartCoroutine(Phase3());
		StartCoroutine(Phase3Shots());
		
		yield return null;
		
		
	}
	
	
	public IEnumerator Phase3(){
		
		// Flight time per hop: 5.5 seconds at difficulty 0, 1.5 at difficulty 3, 3.5 otherwise.
		float flytime = 3.5f;
		if(difficulty == 0){
			flytime = 5.5f;
		}
		if(difficulty == 3){
			flytime = 1.5f;
		}
		
		// Each hop moves the flying tower to the player's current x and z at height 0; the wait
		// below matches its length, so the next hop starts as this one ends.
		iTween.MoveTo(newtower, iTween.Hash("position", new Vector3(gm.player.transform.position.x, 0, gm.player.transform.position.z), "time", flytime, "easetype", "easeInOutQuad"));
		
		if(difficulty >= 2){
			firePhase++;
				
			// The salvo threshold drops with difficulty: at 2 the ring fires every second hop, at
			// 3 every hop.
			if(firePhase > 3-difficulty){
				
				Vector3 towertoppos = new Vector3(towerTop.transform.position.x, 62, towerTop.transform.position.z);
				Quaternion fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) *  Quaternion.Euler(new Vector3 (0,0,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,45,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,90,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,135,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,180,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,225,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,270,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				fireAtPlayer = Quaternion.LookRotation(towertoppos - player.transform.position) * Quaternion.Euler(new Vector3 (0,315,0));
				bm.CreateBullet("TowerBasicBig", towertoppos,fireAtPlayer, 35f ,10f);
				firePhase = 0;
			}
			
		}
		
		
		yield return new WaitForSeconds(flytime);
		
		if(gm.enemyHealth>0){
			StartCoroutine(Phase3());
		}

		yield return null;
	}
	
	public IEnumerator Phase3Shots(){
		
		float shotspeed = 40f;
		if(difficulty == 3){
			shotspeed = 60f;
		}
		
		bm.CreateBullet("TowerBasic", towerGun1.transform.position, towerGun1.transform.rotation, shotspeed ,10f);
		bm.CreateBullet("TowerBasic", towerGun2.transform.position, towerGun2.transform.rotation, shotspeed ,10f);
		bm.CreateBullet("TowerBasic", towerGun3.transform.position, towerGun3.transform.rotation, shotspeed ,10f);
		bm.CreateBullet("TowerBasic", towerGun4.transform.position, towerGun4.transform.rotation, shotspeed ,10f);
		Instantiate(Resources.Load("TowerShotSound"), Vector3.zero, Quaternion.identity);
		
		// The delay is health/200, at least 0.2, then scaled by 1.5 - 0.25 * difficulty; at health
		// 200, difficulty 1 gives 1.0 * 1.25 = 1.25 seconds and difficulty 3 gives (1.0 * 0.5 +
		// 0.05) * 0.75, about 0.41 seconds, while difficulty 0 first adds 0.2.
		float delay = gm.enemyHealth/200f;
		if(delay<0.2f){
			delay=0.2f;
		}
		
		float diffmod = 1.5f-difficulty*0.25f;
		if(difficulty == 0){
			delay += 0.2f;
		}
		if(difficulty == 3){
			delay = delay*0.5f+0.05f;
		}
		
		yield return new WaitForSeconds(delay*diffmod);
		
		if(gm.enemyHealth>0){
			StartCoroutine(Phase3Shots());
		}
		
		yield return null;
		
	}
	
	void OnGUI () {
		
		// Shown only while the game is active and the boss has health left, so it disappears once
		// health reaches zero.
		if( gm.state==(int) GameManager.gameState.stateActive && gm.enemyHealth>0 ){
			GUI.Box(new Rect(10,10,125,25), "Boss Health: "+gm.enemyHealth);		
		}
		
	}
	
	public IEnumerator Dying(){
		
		// Stops the running tweens, halting the Phase3 flight where it is.
		iTween.Stop();
		spikeCollider.SendMessage("Destroy");
		newtower.animation.Play("die");
		// Half time scale slows the game; WaitForSeconds counts scaled time, so each wait below
		// lasts twice as long in real time until the scale is restored at the end.
		Time.timeScale = 0.5f;
		
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun1.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun4.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.5f);
	
		GameObject[] bullets;
		TowerBulletBasic bscript;
	
		// Every object tagged Bullet is expected to carry TowerBulletBasic; the DieAfterDistance
		// coroutines run on this component rather than on the bullets.
		bullets = GameObject.FindGameObjectsWithTag("Bullet");
		
		foreach(GameObject bullet in bullets){
			bscript = bullet.GetComponent<TowerBulletBasic>();
			StartCoroutine(bscript.DieAfterDistance(towerTop.gameObject));
		}
	
		yield return new WaitForSeconds(.5f);
		
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun2.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(1);
		Instantiate(Resources.Load("Detonator-Insanity"), towerTop.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.3f);
		Instantiate(Resources.Load("Detonator-MushroomCloud"), newtower.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(1.1f);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun2.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerTop.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-MushroomCloud"), newtower.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.3f);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun2.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerTop.transform.position, Quaternion.identity);
		Instantiate(Resources.Load("Detonator-Insanity"), towerGun3.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(1f);
		Destroy(newtower);
		
		yield return new WaitForSeconds(3);
		// Normal time returns only here, so the coroutine must run to its end for the game to
		// leave half speed.
		Time.timeScale = 1f;
		
	}

	// Update is called once per frame
	void Update () {
		
		float rotation = spinspeed;
		
		if(gm.state == (int) GameManager.gameState.stateActive && activephase < 3){
			
			if(activephase == 0){
				activephase = 1;
			}
			
			// Spin builds by 0.2 per second in phase 1 and 0.1 per second in phase 2, up to 20.
			spinspeed += Time.deltaTime/5f/activephase;
			if(spinspeed > 20f){
				spinspeed = 20f;
			}
			turntimer += Time.deltaTime;
			
			
			// Phase 2 on difficulty 3 pins turntimer at 0, so the direction never flips and
			// rotation stays at its full value.
			if(activephase == 2 && difficulty == 3){
				turntimer = 0f;
			}
			
			// The side time shortens as spin grows: spinspeed 5 gives 5.5 seconds per direction,
			// and 10 or more gives the 3-second minimum.
			float sidetime = 8f-spinspeed/2f;
			if(sidetime<3){
				sidetime = 3;
			}
			
			if(turntimer > sidetime){
				turntimer = 0;
				direction = direction*-1;
			}
			// After a flip the rate ramps linearly from one sign to the other over two seconds of
			// turntimer, then clamps: with spinspeed 5 and direction negative, rotation is 5, then
			// 2.5 at 0.5 seconds, 0 at 1, and -5 from 2 on.
			if(direction < 0){	
				rotation = rotation-turntimer*rotation;
				if(rotation<spinspeed*-1){
					rotation = spinspeed*-1;
				}
			}else{
				rotation = rotation*-1+turntimer*rotation;
				if(rotation > spinspeed){
					rotation = spinspeed;
				}
			}
			
		}
		
		// Difficulty 3 in phase 2 doubles the rate but keeps it within plus or minus 3.
		if(activephase == 2 && difficulty == 3){
			rotation *= 2;
			if(rotation>3){
				rotation=3;
			}
			if(rotation<-3){
				rotation=-3;
			}
		}
		
		// Phase 3 spins at a fixed 20.
		if(activephase == 3){
			rotation = 20;
		}
		
		if(activephase == 2 && difficulty <= 1){
			rotation = rotation*0.5f;
		}
		
		if(gm.enemyHealth>0){
			towerTop.transform.RotateAround(Vector3.up, rotation*Time.deltaTime*0.3f);
		}
		
		if(gm.enemyHealth < 300 && activephase == 2){
			StartCoroutine(Phase3Start());
		}
		
		// subphase 1 means the spike collider exists, which Dying uses; activephase 4 keeps Dying
		// from starting twice.
		if(gm.enemyHealth <= 0 && activephase == 3 && subphase == 1){
			StartCoroutine(Dying());
			activephase = 4;
		}
		
		// Phase1 is started on the first active frame, and isActive keeps it from restarting.
		if(!isActive && gm.state == (int) GameManager.gameState.stateActive){
			StartCoroutine(Phase1());
			activephase = 1;
			subphase = 0;
			// StartCoroutine has already run Phase1 to its first yield, so its first delay was
			// computed from the spinspeed before this assignment.
			spinspeed = 5;
			isActive = true;
		}
		
	}
	
}
