/*
 * Grows and shrinks a LineRenderer beam and damages the player only while the beam is wide enough.
 * Width stays at 2 for the first 3 s, then moves by ongrow per second toward 30 while on, or back
 * toward 2 while off.
 */
using UnityEngine;

public class LaserController : MonoBehaviour {
	
	private LineRenderer line;
	private bool isActive;
	private float size;
	
	public bool isOn;
	
	private float time;
	
	void Start () {
		line = (LineRenderer)GetComponent("LineRenderer");
		time = 0f;
		size = 2;
		isActive = false;
		isOn = true;
	}
	
	void Update () {
		
		float ongrow = 10f;
		
		// Difficulty 3 grows the beam three times as fast, so from 2 it reaches the damaging width
		// of 20 in 0.6 s instead of 1.8 s.
		if (DifficultyManager.GetInstance().gameDifficulty == 3)
			ongrow = 30f;
		
		time += Time.deltaTime;
		
		if (time > 3f) {
			if (isOn) {
				size += ongrow * Time.deltaTime;
			} else {
				size -= ongrow * Time.deltaTime;
			}
		}
		
		if (size > 20f)
			isActive = true;
		else
			isActive = false;
		
		if (size > 30f)
			size = 30f;
		
		// Once below 5 while off, width snaps back to 2 and stays there each frame.
		if (!isOn)
			if (size < 5f)
				size = 2;
		
		line.SetWidth(size,size);
	}
	
	public void SetStatus(bool flag) {
		isOn = flag;
	}
	
	public void SelfDestruct() {
		Destroy(gameObject);
	}
	
	void OnTriggerStay(Collider other) {
		if (other.tag == "Player" && isActive) {
			 GameObject.Find("PlayerController").GetComponent<Player>().TakeDamage();
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player" && isActive) {
			GameObject.Find("PlayerController").GetComponent<Player>().TakeDamage();
		}
	}
}
