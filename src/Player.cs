/*
 * Moves, aims and fires the player's ship, clamps it to the arena, and counts hits. Hits come in
 * from projectiles and lasers through TakeDamage. GameManager reads timesHit for the end message.
 * Movement and shooting only run in active state.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	private DifficultyManager dm;
	private BulletManager bm;
	private GameManager gm;
	public GameObject player;
	public GameObject target;
	
	private GameObject[] guns= new GameObject[3];
	
	private float shotCooldown;
	private int lastGunFired;
	public int timesHit;
	private float lastHit;
	
	public float horizontalLimit = 52f;
	public float verticalLimit = 42f;
	
	public float playerSpeed = 40f;
	public float fireDelay = 0.3f;
	
	public int playerState;
	
	public void TakeDamage() {
		
		// Gives 2 s of invulnerability after each counted hit; because lastHit starts at 0, hits
		// in the first 2 s of play are also ignored.
		if (Time.time - lastHit > 2) {
			timesHit += 1;
			lastHit = Time.time;
			
			GameObject.Instantiate(Resources.Load("Detonator-Insanity"),player.gameObject.transform.position, Quaternion.identity);
			
			// Every object tagged Bullet is expected to carry TowerBulletBasic; each is set to
			// explode after its distance divided by 250, so the blast ripples outward from the
			// player.
			foreach (GameObject bullet in GameObject.FindGameObjectsWithTag("Bullet")) {
				TowerBulletBasic script = bullet.GetComponent<TowerBulletBasic>();
				
				StartCoroutine(script.DieAfterDistance(player.gameObject));
			}
		}
	}
	
	void OnGUI () {
		
		if (gm.state == (int) GameManager.gameState.stateActive && timesHit > 0) {
			GUI.Box(new Rect(10,40,125,(25)), "Times Hit: " + timesHit);
		}
		
	}
	
	void Start() {
		player.transform.position = new Vector3(54,65,-50);
		
		bm = BulletManager.GetInstance();
		gm = GameManager.GetInstance();
		dm = DifficultyManager.GetInstance();
		
		guns[0] = GameObject.Find("/playership/Ship/Gun1");
		guns[1] = GameObject.Find("/playership/Ship/Gun2");
		guns[2] = GameObject.Find("/playership/Ship/Gun3");

		playerState = (int) PlayerStatus.playerAlive;
	}
	
	void Update() {
		// Example: playerSpeed 40 at 60 fps moves about 0.67 units per frame per axis.
		float hAxis = Input.GetAxisRaw("Horizontal") * playerSpeed * Time.deltaTime;
		float vAxis = Input.GetAxisRaw("Vertical") * playerSpeed * Time.deltaTime;
				
		if (gm.state == (int) GameManager.gameState.stateActive && playerState != (int) PlayerStatus.playerDead) {
			
			player.transform.position += new Vector3(hAxis,0,vAxis);
			
			if (!dm.autoAim) {
				// Manual aim projects the mouse ray onto the horizontal plane through the ship and
				// turns toward where it hits.
				Plane playerPlane = new Plane(Vector3.up, player.transform.position);

				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				float hitdist = 0.0f;
				// If the ray is parallel to the plane, Raycast will return false.
				if (playerPlane.Raycast (ray, out hitdist)) {
				    // Get the point along the ray that hits the calculated distance.
				    Vector3 targetPoint = ray.GetPoint(hitdist);
					
				    Quaternion targetRotation = Quaternion.LookRotation(targetPoint - player.transform.position);	
				    // A Lerp factor of 5 times deltaTime eases the turn over several frames
				    // instead of snapping.
				    player.transform.rotation = Quaternion.Lerp(player.transform.rotation, targetRotation, 5 * Time.deltaTime);
				}	
			} else {
				
				if (!target && gm.enemyHealth > 0)
					target = GameObject.Find("TowerTop");
				
				if (target && gm.enemyHealth > 0){
					// Auto-aim keeps y at 65, so the ship only turns horizontally.
					Vector3 pos = new Vector3(target.transform.position.x,65,target.transform.position.z);

					Quaternion targetRotation = Quaternion.LookRotation(pos - player.transform.position);	
				    player.transform.rotation = Quaternion.Lerp(player.transform.rotation, targetRotation, 5 * Time.deltaTime);
				}
				
			}

			// The cooldown counts down to 0 and never goes below it, so a held Fire1 fires once
			// every fireDelay seconds.
			shotCooldown = Mathf.Clamp(shotCooldown-Time.deltaTime,0,fireDelay);
			
			// Shoot!
			if (Input.GetButton("Fire1") && shotCooldown <= 0) {
				shotCooldown = fireDelay;
				// Shots leave from Gun1, Gun2 and Gun3 in turn, but all use Gun1's rotation.
				bm.CreateBullet("PlayerShot", guns[lastGunFired].transform.position,guns[0].transform.rotation,150f,3);
				
				lastGunFired++;
				if (lastGunFired > 2)
					lastGunFired = 0;
			}
			
			if (gm.state == (int) GameManager.gameState.stateActive) {
				// Position is clamped to x between -100 and 210 and z between -120 and 160.
				if (player.transform.position.x > 210)
					player.transform.position = new Vector3(210f,player.transform.position.y,player.transform.position.z);
			
				if (player.transform.position.x < -100)
					player.transform.position = new Vector3(-100f,player.transform.position.y,player.transform.position.z);
				
				if (player.transform.position.z < -120)
					player.transform.position = new Vector3(player.transform.position.x,player.transform.position.y,-120f);
			
				if (player.transform.position.z > 160)
					player.transform.position = new Vector3(player.transform.position.x,player.transform.position.y,160f);
			}


			
		}
		
	}
	
	private enum PlayerStatus {
		playerAlive = 0,
		playerDead = 1,
		playerRespawning = 2
	}
	
}
