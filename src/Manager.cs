/*
 * Runs the game's session flow, menus, scoring, high-score table and audio from one component.
 * Start loads ten score slots and the volume settings from PlayerPrefs, then starts the music and
 * four idle asteroids. OnGUI draws whichever panel flag is set, and freezes time while a panel is
 * open mid-game. NewGame resets the counters and runs NextLevel. Other objects drive play through
 * CheckAsteroids, KillPlayer and IncreaseScore. GameOver opens name entry when the score beats the
 * tenth entry, and submitting it shifts the table and saves it. This class reads and destroys the
 * entries of asteroidz and bulletz but never adds to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Manager: MonoBehaviour
{
	public GUIText scoreGUI;
	public GUIText topScoreGUI;
	public GUIText livesGUI; 
	public GUIText statusGUI;
	public Fighter fighterPrefab;
	public Bullet bulletPrefab;
	public Asteroid asteroidPrefab;
	public SFX sfxPrefab;
	public AudioClip gameMusic;
	public AudioClip gameOverMusic;
	/// <summary>
	/// SpawnAsteroids indexes this list at random, so it must hold at least one entry.
	/// </summary>
	public List<Transform> spawnPoints = new List<Transform>();
	private string gameTitle = "Asteroid Destroyer";
	
	[HideInInspector]
	public List<Asteroid> asteroidz = new List<Asteroid>();
	[HideInInspector]
	public List<Bullet> bulletz = new List<Bullet>();
	
	public bool gameStarted = false;
	public bool playerDead = false;
	public bool gameOver = false;
	/// <summary>
	/// While demo is true, CheckAsteroids will not start a level. It stays true through NewGame's
	/// three-second countdown, so an empty field then cannot start a second level.
	/// </summary>
	public bool demo = true;
	
	private int _score = 0;
	private int _topScore = 0;
	private int _lives = 0;
	private int _level = 0;
	private Fighter _player;
	
	public int lives
	{
		get { return _lives; }
		set { _lives = value; }
	}
	
	// for GUI
	public bool showOptionsGUI = false;
	public bool showCreditsGUI = false;
	/// <summary>
	/// HideAllGUIs does not clear this flag. While it is set, Escape neither quits nor returns to
	/// the menu.
	/// </summary>
	public bool _showNameGUI = false;
	public bool showHighScoresGUI = false;
	public bool showMenuGUI = true;
	private string _name = string.Empty;
	/// <summary>
	/// After LoadScores, these are parallel lists of exactly ten entries, highest score at index 0.
	/// </summary>
	private List<int> _topScores = new List<int>();
	private List<string> _topNames = new List<string>();
	
	// for music and sounds
	public float[] volumeChoices = new float[5];
	private int _musicVolume = 4;
	public int soundsVolume = 4;
	
	#region MonoBehaviors
	void Start()
	{
		volumeChoices[0] = 0.0f;
		volumeChoices[1] = 0.25f;
		volumeChoices[2] = 0.5f;
		volumeChoices[3] = 0.75f;
		volumeChoices[4] = 1.0f;
		
		// Both loads must run after volumeChoices is filled and before _topScores[0] is read.
		LoadScores();
		LoadVolume();
		
		_topScore = _topScores[0];
		UpdateGUITexts();
		PlayMusic(gameMusic);
		// These idle asteroids stay up behind the main menu. Because demo is still true, clearing
		// them starts no level.
		SpawnAsteroids(4);
	}
	
	void Update()
	{
		// During a game, Escape toggles the pause menu. Outside a game, it returns from a
		// sub-panel to the main menu, or quits from the main menu.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(gameStarted) {
				if(ShowingAnyGUI()) {
					HideAllGUIs();
					statusGUI.text = string.Empty;
					Time.timeScale = 1;
				}
				else {
					showMenuGUI = true;
					Time.timeScale = 0;
				}
			}
			else if(ShowingAnyGUI() && !showMenuGUI && !_showNameGUI) {
				HideAllGUIs();
				showMenuGUI = true;
				statusGUI.text = gameTitle;
			}
			else if(!_showNameGUI) {
				Application.Quit();
			}
		}
	}
	
	void OnGUI()
	{
		if(ShowingAnyGUI()) {
			// OnGUI can run several times per frame, so reapplying this keeps play frozen while
			// any panel is open.
			if(gameStarted) Time.timeScale = 0;
			if(showMenuGUI) {
				// gui_num is the row index that CreateRect stacks buttons by.
				int gui_num = 0;
				if(gameStarted){
					if(GUI.Button(CreateRect(gui_num++), "Resume Game")) {
						HideAllGUIs();
						statusGUI.text = string.Empty;
						Time.timeScale = 1;
					}
					
				}
				else if(GUI.Button(CreateRect(gui_num++), "New Game")) {
					showMenuGUI = false;
					NewGame();
				}
				
				if(GUI.Button(CreateRect(gui_num++), "High Scores")) {
					showMenuGUI = false;
					showHighScoresGUI = true;
				}
				
				if(GUI.Button(CreateRect(gui_num++), "Options")) {
					showMenuGUI = false;
					showOptionsGUI = true;
					statusGUI.text = "Options";
				}
				if(GUI.Button(CreateRect(gui_num++), "Credits")) {
					showMenuGUI = false;
					showCreditsGUI = true;
					statusGUI.text = "Credits";
				}
				
				if(!Application.isWebPlayer) {
					// The pre-increment skips a row: after four buttons gui_num is 4, so Quit
					// lands on row 5, leaving a gap.
					if(GUI.Button(CreateRect(++gui_num), "Quit")) {
						Application.Quit();
					}
				}
				
			}
			else if(showOptionsGUI) {
				string musicButtonText = "Music " + VolumeString(_musicVolume);
				string soundsButtonText = "Sounds " + VolumeString(soundsVolume);
				
				int gui_num = 0;
				if(GUI.Button(CreateRect(gui_num++), musicButtonText)) {
					_musicVolume = ReduceVolume(_musicVolume);
					// Music volume applies to this AudioSource at once. Sound volume is read by
					// each SFX as it plays, and the spawned one previews the new level.
					audio.volume = volumeChoices[_musicVolume];
					SaveVolume();
				}
				if(GUI.Button(CreateRect(gui_num++), soundsButtonText)) {
					soundsVolume = ReduceVolume(soundsVolume);
					SaveVolume();
					SFX sfx = (SFX) Instantiate(sfxPrefab, transform.position, transform.rotation);
					sfx.PlaySound();
				}
				if(GUI.Button(CreateRect(++gui_num), "Back")) {
					showOptionsGUI = false;
					showMenuGUI = true;
					statusGUI.text = gameTitle;
				}
			}
			else if(showCreditsGUI) {
				int gui_num = 0;
				
				GUIStyle gs = new GUIStyle();
				gs.alignment = TextAnchor.MiddleCenter;
				gs.normal.textColor = Color.white;
				GUI.Label( CreateRect(gui_num++, 500), "Click OpenGameArt button below to view licenses for third party assets.", gs );
				
				if(GUI.Button(CreateRect(gui_num++), "OpenGameArt.org")) {
					Application.OpenURL("http://opengameart.org/content/asteroid-destroyer");
				}
				
				if(GUI.Button(CreateRect(gui_num++), "More games by Torvotix")) {
					Application.OpenURL("http://torvotix.example/");
				}
				
				if(GUI.Button(CreateRect(++gui_num), "Back")) {
					showCreditsGUI = false;
					showMenuGUI = true;
					statusGUI.text = gameTitle;
				}
			}
			else if(_showNameGUI) {
				GUI.Label( CreateRect(0), "Your name:" );
				GUI.SetNextControlName("NameTextField");
				_name = GUI.TextField( CreateRect(1), _name );
				// Naming and focusing the field on every pass keeps typing directed into it.
				GUI.FocusControl("NameTextField");
				if(GUI.Button( CreateRect(2), "Submit" )) {
					// UpdateScores reads the current _score and the _name typed here.
					UpdateScores();
					_showNameGUI = false;
					showHighScoresGUI = true;
				}
			}
			else if(showHighScoresGUI) {
				statusGUI.text = string.Empty;
				
				GUIStyle gs = new GUIStyle();
				gs.alignment = TextAnchor.MiddleCenter;
				gs.normal.textColor = Color.white;
				
				// The table area is the screen width minus 200 px, 250 px tall, centred.
				int width = Screen.width - 200;
				int height = 250;
				int x = Screen.width/2 - width/2;
				int y = Screen.height/2 - height/2;
				
				GUILayout.BeginArea( new Rect(x,y,width,height) );
					GUILayout.BeginVertical();
					GUILayout.Label("High Scores", gs);
					GUILayout.BeginHorizontal();
						GUILayout.BeginVertical();
							GUILayout.Label("Name:", gs);
							foreach(string name in _topNames) GUILayout.Label(name, gs);
						GUILayout.EndVertical();
						GUILayout.BeginVertical();
							GUILayout.Label("Score:", gs);
							foreach(int score in _topScores) GUILayout.Label(score.ToString(), gs);
						GUILayout.EndVertical();
					GUILayout.EndHorizontal();
						if(GUILayout.Button("Back")) {
							showHighScoresGUI = false;
							showMenuGUI = true;
							statusGUI.text = gameTitle;
						}
					GUILayout.EndVertical();
				GUILayout.EndArea();
			}
		}
	}
	
	void OnApplicationQuit()
	{
		// With gameOver set, IncreaseScore ignores points, and clearing gameStarted stops
		// CheckAsteroids from starting a level.
		gameOver = true;
		gameStarted = false;
		demo = true;
	}
	#endregion
	
	#region GUI stuff
	/// <summary>
	/// This cycles downward with wrap-around, 4→3→2→1→0→4. For example, 0 becomes -1, then 4.
	/// </summary>
	private int ReduceVolume(int volIndex)
	{
		volIndex--;
		if(volIndex < 0) volIndex += 5;
		return volIndex;
	}
	
	/// <summary>
	/// Indexes outside 0 to 4 give an empty string.
	/// </summary>
	private string VolumeString(int volIndex)
	{
		string volString = string.Empty;
		switch(volIndex) {
			case 0: volString = "Off"; break;
			case 1: volString = "25%"; break;
			case 2: volString = "50%"; break;
			case 3: volString = "75%"; break;
			case 4: volString = "100%"; break;
		}
		return volString;
	}
	
	private bool ShowingAnyGUI()
	{
		if(showMenuGUI || showOptionsGUI || showCreditsGUI || _showNameGUI || showHighScoresGUI) return true;
		return false;
	}
	
	private void HideAllGUIs()
	{
		showCreditsGUI = false;
		showOptionsGUI = false;
		showHighScoresGUI = false;
		showMenuGUI = false;
	}
	
	/// <summary>
	/// Rows are 30 px tall with 5 px gaps, centred on the screen. For example, on an 800×600
	/// screen, row 2 at width 200 gives x=300 and y=300-15+70=355.
	/// </summary>
	private Rect CreateRect(int num, int buttonWidth = 200)
	{
		int x = Screen.width/2;
		int y = Screen.height/2;
		
		int height = 30;
		int padding = 5;
		return new Rect(x - buttonWidth/2, y - height/2 + (height+padding)*num, buttonWidth, height);
	}
	
	#endregion
	
	#region Asteroid Manager
	public void CheckAsteroids()
	{
		// A real level advances only once the asteroid list is empty.
		if(asteroidz.Count == 0 && gameStarted && !demo) StartCoroutine(NextLevel());
	}
	#endregion
	
	#region Game Conditions
	void NewGame()
	{
		DestroyAllAsteroids();
		if(_player == null) {
			// The fighter is created only when none exists. GameOver destroys its object, so the
			// next game creates a fresh one.
			_player = (Fighter) Instantiate(fighterPrefab, transform.position, transform.rotation);
			_player.name = "Fighter";
		}
		PlayMusic(gameMusic);
		
		playerDead = false;
		demo = true;
		gameOver = false;
		gameStarted = true;
		
		_lives = 3;
		_level = 0;
		_score = 0;
		UpdateGUITexts();
		
		// Level 1 begins after NextLevel's countdown.
		StartCoroutine(NextLevel());
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so pausing with the menu also holds the countdown. Level n
	/// spawns 2n asteroids, so level 3 gets 6.
	/// </summary>
	public IEnumerator NextLevel()
	{
		DestroyAllBullets();
		_level++;
		statusGUI.text = "Level " + _level;
		yield return new WaitForSeconds(3.0f);
		demo = false;
		SpawnAsteroids();
		statusGUI.text = string.Empty;
		UpdateGUITexts();
	}
	
	void GameOver()
	{
		DestroyAllBullets();
		statusGUI.text = "Game Over";
		
		Destroy(_player.gameObject);
		
		gameOver = true;
		gameStarted = false;
		demo = true;
		PlayMusic(gameOverMusic);
		
		// Index 9 is the lowest entry. A tie with it does not open name entry.
		if(_score > _topScores[9]) {
			_showNameGUI = true;
		}
	}
	#endregion
	
	void SpawnAsteroids()
	{
		SpawnAsteroids(2*_level);
	}
	
	void SpawnAsteroids(int number)
	{
		for(int i = 0; i < number; i++) {
			// The integer Range excludes its maximum, so any valid index can be picked.
			int spawnIdx = UnityEngine.Random.Range(0, spawnPoints.Count);
			Asteroid thisAsteroid = (Asteroid) Instantiate(asteroidPrefab, spawnPoints[spawnIdx].position, Quaternion.identity);
			thisAsteroid.name = "AsteroidLarge";
		}
	}
	
	public void KillPlayer()
	{
		_lives--;
		playerDead = true;
		UpdateGUITexts();
		
		// check if game over
		if(_lives > 0) {
			StartCoroutine(_player.Respawn());
		}
		else {
			_player.Explode();
			Destroy(_player);
			GameOver();
		}
	}
	
	void DestroyAllAsteroids()
	{
		foreach(Asteroid a in asteroidz) Destroy(a.gameObject);
	}
	
	void DestroyAllBullets()
	{
		foreach(Bullet b in bulletz) Destroy(b.gameObject);
	}
	
	void UpdateGUITexts()
	{
		scoreGUI.text = "Score: " + _score;
		livesGUI.text = "Lives: " + _lives;
		topScoreGUI.text = "Top: " + _topScore;
		if(gameStarted) {
			// show next high score
			for(int i = 9; i > 0; i--) {
				if(_score < _topScores[i]) {
					topScoreGUI.text = "Next: " + _topScores[i];
					break;
				}
			}
		}
	}
	
	public void IncreaseScore(int points)
	{
		if(gameOver) return;
		// For example, 10 points with 3 lives adds 30.
		_score += points * _lives; // the more lives, the more points are earned
		
		// check if new top score
		if(_score > _topScore) _topScore = _score;
		
		UpdateGUITexts();
	}
	
	void UpdateScores()
	{
		for(int i = 0; i < 10; i++) {
			// The comparison is strict, so a new score goes below any equal existing score.
			if(_score > _topScores[i]) {
				InsertScore(i);
				break;
			}
		}
	}
	
	void InsertScore(int idx)
	{
		// Entries shift down one place from slot 8 to idx, dropping slot 9. For idx=7, slot 8
		// moves to 9, slot 7 moves to 8, then the new score fills 7.
		for(int i = 8; i >= idx; i--) {
			_topScores[i+1] = _topScores[i];
			_topNames[i+1] = _topNames[i];
		}
		
		_topScores[idx] = _score;
		_topNames[idx] = _name;
		
		SaveScores();
	}
	
	void LoadScores()
	{
		// Missing keys get "None" and 0, so both lists always end with ten entries.
		for(int i = 0; i < 10; i++) {
			string nameKeyString = "topName" + i;
			string scoreKeyString = "topScore" + i;
			
			if(PlayerPrefs.HasKey(nameKeyString)) {
				_topNames.Add(PlayerPrefs.GetString(nameKeyString));
			}
			else {
				_topNames.Add("None");
			}
			
			if(PlayerPrefs.HasKey(scoreKeyString)) {
				_topScores.Add(PlayerPrefs.GetInt(scoreKeyString));
			}
			else {
				_topScores.Add(0);
			}
		}
	}
	
	void SaveScores()
	{
		for(int i = 0; i < 10; i++) {
			string nameKeyString = "topName" + i;
			string scoreKeyString = "topScore" + i;
			
			PlayerPrefs.SetString(nameKeyString, _topNames[i]);
			PlayerPrefs.SetInt(scoreKeyString, _topScores[i]);
		}
	}
	
	void LoadVolume()
	{
		// The stored value is used directly as an index into volumeChoices.
		if(PlayerPrefs.HasKey("musicVolume")) _musicVolume = PlayerPrefs.GetInt("musicVolume");
		audio.volume = volumeChoices[_musicVolume];
		
		if(PlayerPrefs.HasKey("soundsVolume")) soundsVolume = PlayerPrefs.GetInt("soundsVolume");
	}
	
	void SaveVolume()
	{
		PlayerPrefs.SetInt("musicVolume", _musicVolume);
		PlayerPrefs.SetInt("soundsVolume", soundsVolume);
	}
	
	void PlayMusic(AudioClip music)
	{
		// The clip restarts only when it differs or has stopped, so calling NewGame while game
		// music plays does not restart it.
		if(!audio.isPlaying || audio.clip != music) {
			audio.clip = music;
			audio.Play();
		}
	}

}
