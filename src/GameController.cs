/*
 * Keeps one persistent object across scene loads. It owns the level order, the current level
 * index, the dove counters and the looping background music. Level scenes add to the per-level
 * counters. NextLevel folds them into the game totals and then either advances the index or flags
 * that the end screen should follow.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    private string[] levelNames = new string[] { "mat_02", "evbetec_01", "mat_03", "mat_04", "evbetec_03", "mat_01", "evbetec_02", "mat_05"};
    private int currentLevel;

    public static GameController instance;

    private AudioSource music;

	// You don't have to collect them all. So its the higher number as the doves can come from every perspective.
	public int totalDoveCollected;
	/// <summary>
	/// The level scene zeroes the per-level counters whenever it starts, so doves from a failed
	/// attempt never reach the totals.
	/// </summary>
	public int doveCollectedInLevel;
	public int totalDoveInGame;
	public int totalDoveInLevel;

	public bool shouldStartEndScreen;
	
	// Create singleton
    void Awake()
    {
        // A later copy, such as one in a reloaded scene, destroys itself, so the music is started
        // only once.
        if (!instance)
        {
            // Init game
            Init();

            // Assign
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy self
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        // Start background music
        music = gameObject.AddComponent<AudioSource>();
        music.clip = Resources.Load("music/background") as AudioClip;
        music.loop = true;
        music.volume = 0.25f;
        music.Play();
        
        Application.targetFrameRate = 60;
    }

    public void Restart()
    {
    }

    public void NextLevel()
    {
        // With eight names, index 7 is the last. Finishing it keeps currentLevel at 7 and raises
        // shouldStartEndScreen instead.
        if(currentLevel < levelNames.Length - 1)
        {
            currentLevel++;

			totalDoveCollected += doveCollectedInLevel;
			totalDoveInGame += totalDoveInLevel;

			doveCollectedInLevel = 0;
			totalDoveInLevel = 0;
        }
		else
        {
			shouldStartEndScreen = true;
		    
            totalDoveCollected += doveCollectedInLevel;
            totalDoveInGame += totalDoveInLevel;
            
            doveCollectedInLevel = 0;
            totalDoveInLevel = 0;
		}
    }

	public string getCurrentLevelName()
    {
        return levelNames[currentLevel];
    }

    public int getCurrentLevel()
    {
        return currentLevel;
    }

	public void Reset()
    {
		// Clears progress so a new run starts from the first level. shouldStartEndScreen is
		// cleared by the level scene before the end screen loads.
		currentLevel = 0;
		totalDoveCollected = 0;
	    doveCollectedInLevel = 0;
	    totalDoveInGame = 0;
        totalDoveInLevel = 0;
	}
}
