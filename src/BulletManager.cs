/*
 * Spawns bullets through one lazily made manager: CreateBullet instantiates the named prefab and
 * passes speed and life to its TowerBulletBasic or PlayerProjectile script, leaving a prefab with
 * neither untouched.
 */
using UnityEngine;

public class BulletManager : MonoBehaviour {
	
	private static BulletManager instance;
	private static GameObject container;
	
	/// <summary>
	/// Lazy singleton, as GameManager's: a new object named BulletManager holds it.
	/// </summary>
	public static BulletManager GetInstance() {
		// The bool check also fails once the instance is destroyed, so a new container is made
		// then.
		if (!instance) {
			container = new GameObject();
			container.name = "BulletManager";
			instance = container.AddComponent(typeof(BulletManager)) as BulletManager;
		}
		
		return instance;
	}
	
	public void CreateBullet(string prefab, Vector3 position, Quaternion rotation, float speed, float life) {
		GameObject bullet = (GameObject)Instantiate(Resources.Load(prefab), position, rotation);
		
		TowerBulletBasic towerBullet = bullet.GetComponent<TowerBulletBasic>();
		if (towerBullet) {
			towerBullet.speed = speed;
			towerBullet.life = life;
		}
		
		PlayerProjectile playerShot = bullet.GetComponent<PlayerProjectile>();
		if (playerShot) {
			playerShot.speed = speed;
			playerShot.life = life;
		}
	}
	
}
