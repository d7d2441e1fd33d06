/*
 * Keeps the main camera above the play area, looking straight down at the midpoint between the
 * player and a target while the game is active. During the intro, GameManager drives it instead:
 * it calls FollowPlayerOnly, changes height and starts the warning and boss-name coroutines.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
	
	public GameObject player;
	/// <summary>
	/// Holds the target's last known position; it stays the zero vector if no target was ever seen.
	/// </summary>
	private Vector3 lastPosition;
	public GameObject target;
	GameManager gm;
	
	public GameObject warning; 
	public GameObject bossname; 
	
	public int height;
	
	void Start() {
		warning.active = false;
		bossname.active = false;
		
		gm = GameManager.GetInstance();
		height = 200;
	}
	
	void Update() {
		
		if (gm.state == (int) GameManager.gameState.stateActive)
		{
			FollowPlayerTargetMidpoint();
		}
	}
	
	public void FollowPlayerOnly() {
		Vector3 playerPosition = player.transform.position;
		playerPosition.y = height;
		
		transform.position = playerPosition;
		playerPosition.y = 0;
		transform.LookAt(playerPosition);
	}
	
	public void FollowPlayerTargetMidpoint() {
		Vector3 midpoint;
		
		// Example: player (100,65,0) and target (0,0,100) give (50,32.5,50), so the camera sits at
		// (50,200,50) and looks at (50,0,50).
		if (target)
			midpoint = (target.transform.position + player.transform.position) * 0.5f;
		else
			midpoint = (lastPosition + player.transform.position) * 0.5f;
		
		midpoint.y = height;
		
		transform.position = midpoint;
		midpoint.y = 0;
		transform.LookAt(midpoint);
		
		if (target) {
			lastPosition = new Vector3(target.transform.position.x,target.transform.position.y,target.transform.position.z);
		}
	}
	
	public void ChangeTargetObject(GameObject newtarget) {
		target = newtarget;
	}
	
	/// <summary>
	/// Each flash takes about 1.1 s, with a 0.2 s fade-in and a 0.8 s fade-out; later flashes run
	/// as new coroutines, and the last flash destroys the warning object.
	/// </summary>
	public IEnumerator flashWarning(int flashcount) {
		
		warning.active = true;
		iTween.FadeTo(warning, iTween.Hash("alpha", 1.0f, "time", 0.2f));
		yield return new WaitForSeconds(0.3f);
		
		iTween.FadeTo(warning, iTween.Hash("alpha", 0f, "time", 0.8f));
		yield return new WaitForSeconds(0.8f);
		
		if (flashcount > 1) {
			StartCoroutine(flashWarning(flashcount-1));
		} else {
			Object.Destroy(warning);
		}
		
	}
	
	/// <summary>
	/// The fade-in overlaps the hold, so the whole run takes 3 s plus seconds; with the intro's 4.5
	/// that is 7.5 s, and music starts 2 s in.
	/// </summary>
	public IEnumerator showBossName(float seconds) {
		
		bossname.active = true;
		yield return new WaitForSeconds(2.0f);
		
		gm.startMusic();
		
		iTween.FadeTo(bossname, iTween.Hash("alpha", 1.0f, "time", 1f));
		yield return new WaitForSeconds(seconds);
		
		iTween.FadeTo(bossname, iTween.Hash("alpha", 0f, "time", 1f));
		yield return new WaitForSeconds(1);
		
		
		Object.Destroy(bossname);
		
	}
	
}
