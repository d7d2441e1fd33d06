using UnityEngine;

public class SpikeProjectile : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Destroy(){
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Deals damage on every physics step of contact. TakeDamage's 2 s cooldown limits this to one
	/// hit per 2 s.
	/// </summary>
	void OnTriggerStay(Collider other) {
		if (other.tag == "Player") {
			GameObject.Find("PlayerController").GetComponent<Player>().TakeDamage();
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			GameObject.Find("PlayerController").GetComponent<Player>().TakeDamage();
		}
	}
	
}
