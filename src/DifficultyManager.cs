/*
 * Keeps the game settings (difficulty, auto-aim, intro skip) on one component that GetInstance
 * creates on demand and that Start keeps alive across scene loads.
 */
using UnityEngine;

public class DifficultyManager : MonoBehaviour {

    private static DifficultyManager instance;
    private static GameObject container;
	
	public int gameDifficulty = 3;
	public bool autoAim = false;
	public bool skipIntro = false;
	
	void Start() 
    {
        DontDestroyOnLoad(gameObject);
    }

    public static DifficultyManager GetInstance()
    {
        
		// A destroyed instance also tests false here, so a new one is created.
		if (!instance) 
        {
        	container = new GameObject();
			container.name = "DifficultyManager";
			instance = container.AddComponent(typeof (DifficultyManager)) as DifficultyManager;
		}
		
		return instance;
		
    }

	void Update () {

	}

}
