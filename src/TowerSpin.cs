/*
 * Finds the TowerTop object once, then spins it about the world up axis each frame.
 */
using UnityEngine;

public class TowerSpin : MonoBehaviour {
	
	private GameObject towerTop;
	
	void Start () {
		towerTop = GameObject.Find ("TowerTop");
	}
	
	void Update () {
		towerTop.transform.RotateAround (Vector3.up, .6f * Time.deltaTime * 0.3f );
	}
}
