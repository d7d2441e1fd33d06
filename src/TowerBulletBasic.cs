/*
 * Moves a tower bullet forward until it hits the player or times out. Either way it spawns a small
 * explosion and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TowerBulletBasic : MonoBehaviour {
		
	private bool moving;
	public float speed = 350f;
	public float life = 10f;
	
	void Start () {
		moving = true;
	}
	
	void Update () {
		if (moving)
			transform.Translate(0,0,speed*Time.deltaTime);
		
		// IsInvoking keeps the timeout from being scheduled again every frame, so it fires life
		// seconds after the first Update.
		if(!IsInvoking("Autodestruct"))
			Invoke("Autodestruct", life);
	}
		
	void Autodestruct() {
		Instantiate(Resources.Load("Detonator-Simple"),gameObject.transform.position, Quaternion.identity);
		Destroy (gameObject);
	}
	
	public IEnumerator DieAfterDistance(GameObject player) {
		// Example: a bullet 500 units from the player waits 2 s.
		float delay = Vector3.Distance(player.transform.position, gameObject.transform.position)/250;

		yield return new WaitForSeconds(delay);

		// This checks that the bullet has not already been destroyed by a hit or timeout during
		// the wait.
		if (this)
			Autodestruct();

		yield return null;
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			moving = false;
			GameObject.Find("PlayerController").GetComponent<Player>().TakeDamage();
			Instantiate(Resources.Load("Detonator-Simple"),gameObject.transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}
	
	
}
