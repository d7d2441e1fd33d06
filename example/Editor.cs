// Does the engine editor's part: the game's scenes and prefabs, built as code on the engine stand-in.
// Only the objects and components that the scripts look up; the art is blank.
using UnityEngine;

public static class Editor {

	/// <summary>
	/// Fills the scene table by build index and the prefab table by the names that Resources.Load
	/// gets. Each entry builds a fresh object tree on every call, so no two Instantiates share
	/// objects. Register has to run before Engine.Start loads a scene.
	/// </summary>
	public static void Register() {
		Engine.Scenes[0] = MenuScene;
		Engine.Scenes[1] = FightScene;
		Engine.Scenes[2] = () => Make("SampleInfo", null, Vector3.zero).AddComponent<SampleInfo>();

		Engine.Prefabs["PlayerShot"] = () => Sphere(Make("PlayerShot", null, Vector3.zero), 0.5f).AddComponent<PlayerProjectile>().gameObject;
		// The same bullet at radius 1 and 3, tagged Bullet; BulletManager sets its speed and life
		// after Instantiate.
		Engine.Prefabs["TowerBasic"] = () => TowerBullet(1);
		Engine.Prefabs["TowerBasicBig"] = () => TowerBullet(3);
		Engine.Prefabs["TowerLaser"] = () => {
			GameObject laser = Make("TowerLaser", null, Vector3.zero);
			laser.AddComponent<LineRenderer>();
			laser.AddComponent<LaserController>();
			// A trigger box centred 50 units ahead with depth 100 spans local z from 0 to 100, so
			// the beam reaches 100 units along the laser's forward axis, times its scale.
			BoxCollider beam = laser.AddComponent<BoxCollider>();
			beam.center = new Vector3(0, 0, 50);
			beam.size = new Vector3(1, 1, 100);
			beam.isTrigger = true;
			return laser;
		};
		Engine.Prefabs["SpikeCollider"] = () => Sphere(Make("SpikeCollider", null, Vector3.zero), 3).AddComponent<SpikeProjectile>().gameObject;
		Engine.Prefabs["badtower_flybit"] = () => {
			GameObject flybit = Tower("badtower_flybit");
			flybit.AddComponent<Animation>();
			return flybit;
		};
		Engine.Prefabs["Music"] = () => Make("Music", null, Vector3.zero).AddComponent<AudioSource>().gameObject;
		// Each foreach pass gets its own sound variable, so every builder makes the object of its
		// own name.
		foreach (string sound in new string[] { "WarningSound", "TowerShotSound", "LaserSound" })
			Engine.Prefabs[sound] = () => {
				GameObject source = Make(sound, null, Vector3.zero);
				source.AddComponent<AudioSource>();
				return source.AddComponent<TemporaryObject>().gameObject;
			};
		foreach (string detonator in new string[] { "Detonator-Insanity", "Detonator-Simple", "Detonator-MushroomCloud" })
			Engine.Prefabs[detonator] = () => Make(detonator, null, Vector3.zero).AddComponent<TemporaryObject>().gameObject;
	}

	static void MenuScene() {
		Make("Menu", null, Vector3.zero).AddComponent<Menu>();
		Tower("Tower").AddComponent<TowerSpin>();
	}

	static void FightScene() {
		GameObject camera = Make("Main Camera", null, Vector3.zero);
		GameObject warning = Overlay("warning");
		GameObject bossname = Overlay("bossname");

		GameObject ship = Make("playership", null, new Vector3(54, 65, -50));
		ship.tag = "Player";
		// A solid sphere: it still meets bullets and lasers, since a pair needs only one trigger.
		Sphere(ship, 2, false);
		GameObject body = Make("Ship", ship, Vector3.zero);
		Make("Gun1", body, new Vector3(-2, 0, 1));
		Make("Gun2", body, new Vector3(0, 0, 2));
		Make("Gun3", body, new Vector3(2, 0, 1));

		GameObject tower = Tower("badtower");
		tower.transform.position = new Vector3(54, 0, 60);
		// Scale 3 lifts TowerTop to a world height of 21.3 × 3 = 63.9 and makes its 1.5 sphere act
		// as 4.5, since overlap uses the world scale.
		tower.transform.localScale = new Vector3(3, 3, 3);
		// The rooted path only matches a TowerTop under a top-level badtower, so the tower has to
		// be built first.
		GameObject top = GameObject.Find("/badtower/TowerArmature/TowerTop");
		top.tag = "Enemy";
		Sphere(top, 1.5f);

		// The tag lets Camera.main find this camera.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		CameraController follow = camera.AddComponent<CameraController>();
		follow.player = ship;
		follow.target = tower;
		follow.warning = warning;
		follow.bossname = bossname;

		Make("PlayerController", null, Vector3.zero).AddComponent<Player>().player = ship;
		Make("TowerController", null, Vector3.zero).AddComponent<TowerManager>();
	}

	/// <summary>
	/// The parent is set before localPosition, so the given position counts from the parent; the
	/// parent setter alone keeps the world position.
	/// </summary>
	static GameObject Make(string name, GameObject parent, Vector3 localPosition) {
		GameObject made = new GameObject();
		made.name = name;
		if (parent)
			made.transform.parent = parent.transform;
		made.transform.localPosition = localPosition;
		return made;
	}

	static GameObject Sphere(GameObject holder, float radius, bool trigger = true) {
		SphereCollider sphere = holder.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = trigger;
		return holder;
	}

	static GameObject TowerBullet(float radius) {
		GameObject bullet = Sphere(Make("TowerBullet", null, Vector3.zero), radius);
		bullet.tag = "Bullet";
		bullet.AddComponent<TowerBulletBasic>();
		return bullet;
	}

	static GameObject Overlay(string name) {
		GameObject overlay = Make(name, null, Vector3.zero);
		// Alpha 0 keeps the overlays hidden at the start; the printed screen lists only textures
		// above 0.
		overlay.AddComponent<GUITexture>().color = new Color(1, 1, 1, 0);
		return overlay;
	}

	// TowerArmature/TowerTop at a local height of 21.3, with Gun1 to Gun4 one unit out along +z, +x, -z and -x, each facing outward.
	static GameObject Tower(string name) {
		GameObject tower = Make(name, null, Vector3.zero);
		GameObject top = Make("TowerTop", Make("TowerArmature", tower, Vector3.zero), new Vector3(0, 21.3f, 0));
		for (int i = 0; i < 4; i++) {
			// i = 1 turns (0, 0, 1) by 90 degrees to (1, 0, 0), and the same turn faces Gun2
			// outward.
			Quaternion outward = Quaternion.Euler(0, 90 * i, 0);
			Make("Gun" + (i + 1), top, outward * new Vector3(0, 0, 1)).transform.localRotation = outward;
		}
		return tower;
	}
}
