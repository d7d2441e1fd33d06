/*
 * Destroys its own object once more than life seconds have passed since Start.
 */
using UnityEngine;

public class TemporaryObject : MonoBehaviour {
	
	private float time;
	
	public float life = 5;
	
	void Start() {
		time = 0;
	}
	
	void Update() {
		if (time > life)
			Destroy(gameObject);
		time += Time.deltaTime;
	}
	
}
