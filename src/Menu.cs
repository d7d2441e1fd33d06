/*
 * Shows a centered difficulty menu and two toggles with Unity's immediate-mode GUI, then loads the
 * scene at build index 1. Start copies the singleton's autoAim and skipIntro into local fields, so
 * the toggles open with the last stored choice. OnGUI edits only those copies until a difficulty
 * button is pressed, which writes all three settings back before loading.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	
	private bool aimmode;
	private bool skipintro;
	
	// Use this for initialization
	void Start () {
		aimmode = DifficultyManager.GetInstance().autoAim;
		skipintro = DifficultyManager.GetInstance().skipIntro;
		Time.timeScale = 1; //for after pausing
	}
	
	void OnGUI(){
		float boxWidth = 150f; //Set width of all GUI menus
	
		float boxX = Screen.width/2f - boxWidth/2f; //For use in placing box components in the center
		// Screen.height/2 is integer division, so a height of 601 gives 300 - 100 = 200.
		float boxY = (Screen.height/2) - 100f;
		
		GUI.Box (new Rect(boxX,boxY, boxWidth,210), "Select a Difficulty"); //Box 1
		
		// Buttons sit 43 units apart (30, 73, 116, 159); the last ends at 197, inside the 210-tall
		// box.
		if (GUI.Button (new Rect(boxX+20f, boxY+30f, boxWidth-40f, 38f), "Easy")){
			DifficultyManager.GetInstance().gameDifficulty = 0;
			DifficultyManager.GetInstance().autoAim = aimmode;
			DifficultyManager.GetInstance().skipIntro = skipintro;
			Application.LoadLevel(1);
		}
		if (GUI.Button (new Rect(boxX+20f, boxY+73f, boxWidth-40f, 38f), "Normal")){
			DifficultyManager.GetInstance().gameDifficulty = 1;
			DifficultyManager.GetInstance().autoAim = aimmode;
			DifficultyManager.GetInstance().skipIntro = skipintro;
			Application.LoadLevel(1);
		}
		if (GUI.Button (new Rect(boxX+20f, boxY+116f, boxWidth-40f, 38f), "Hard")){
			DifficultyManager.GetInstance().gameDifficulty = 2;
			DifficultyManager.GetInstance().autoAim = aimmode;
			DifficultyManager.GetInstance().skipIntro = skipintro;
			Application.LoadLevel(1);
		}
		if (GUI.Button (new Rect(boxX+20f, boxY+159f, boxWidth-40f, 38f), "Lunatic")){
			DifficultyManager.GetInstance().gameDifficulty = 3;
			DifficultyManager.GetInstance().autoAim = aimmode;
			DifficultyManager.GetInstance().skipIntro = skipintro;
			Application.LoadLevel(1);
		}
		
		// Toggle changes reach the singleton only when a difficulty button is pressed later.
		skipintro = GUI.Toggle(new Rect(10, Screen.height-45, 250, 20), skipintro, "Skip Intro"); //Skip intro toggle
		aimmode = GUI.Toggle(new Rect(10, Screen.height-25, 250, 20), aimmode, "Enable Automatic Aiming"); //Aim mode toggle
	}
	
	void Update () {
		
	}
}
