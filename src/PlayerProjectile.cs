using UnityEngine;

public class PlayerProjectile : MonoBehaviour {
		
	private bool moving;
	public float speed = 350;
	public float life = 3;
	
	void Start() {
		moving = true;
	}

	void Update() {

		// Move the bullet
		if (moving)
			transform.Translate(0, 0, speed*Time.deltaTime);
		
		// Schedules removal once, life seconds after the first Update. The check stops later
		// frames from stacking more invokes.
		if (!IsInvoking("Autodestruct"))
			Invoke("Autodestruct",life);
	}
	
	void Autodestruct() {
		Destroy(gameObject);
	}
	
	void OnTriggerEnter(Collider other) {
		// A stopped shot has hit already and deals no more damage.
		if (other.tag == "Enemy" && moving) {
			// Stops on an enemy hit but stays until Autodestruct removes it.
			moving = false;
			GameManager gm = GameManager.GetInstance();
			gm.DamageTarget(1);
			Instantiate(Resources.Load("Detonator-Simple"),gameObject.transform.position, Quaternion.identity);
		}
	}
	
}
