/*
 * Builds a level scene from an XML resource named by GameController. Three tile layers
 * (background, active, foreground) are filled from comma-separated tile lists, and the start tile
 * places the player and camera. It also ends the level by fading the screen and then either
 * reloading the level scene or loading the end screen. Other objects reach the player through a
 * static accessor.
 */
using UnityEngine;
using System.Xml;

public class LevelController : MonoBehaviour
{
	public CameraController camera;
	public PlayerController player;
    public TransitionController transition;

    public GameObject[] tilePrefabs;

	protected TileMap map;
    protected TileMap bg;
    protected TileMap fg;

    /// <summary>
    /// Set in Start after the level has loaded. getPlayer reads it, so calling getPlayer before
    /// this Start has run finds no instance.
    /// </summary>
    private static LevelController instance;
	
	/// <summary>
	/// Set by Restart or Finish. FixedUpdate then waits for the fade to finish before changing
	/// scene.
	/// </summary>
	private bool restarting;
	
	protected AudioSource audio;
    
	// Create Singleton
	private void Start()
	{
        LoadLevel(GameController.instance.getCurrentLevelName());
        instance = this;
        
		// Player can't collider with its own effect particles
		Physics2D.IgnoreLayerCollision(player.gameObject.layer, player.gameObject.layer + 2);

        transition.Fade(TransitionController.State.FadeOut);
        transition.displayLevelText();

        // Sfx
        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/end") as AudioClip;

	    GameController.instance.totalDoveInLevel = 0;
	    GameController.instance.doveCollectedInLevel = 0;
	}
	
	private void FixedUpdate()
	{
	    if(restarting && transition.getState() == TransitionController.State.None)
	    {
        	// Finish has already called NextLevel, which sets this flag after the last level.
        	// Clearing it here keeps the flag from carrying into the next run.
        	if(GameController.instance.shouldStartEndScreen)
			{
				GameController.instance.shouldStartEndScreen = false;
				Application.LoadLevel("EndScreen");
			}
	        else
	        {
				Application.LoadLevel("Level");
			}
	    }
	}
	
	public void StartAwakingSequence()
	{
		camera.Shake();
	}
	
	public void LoadLevel(string levelName)
	{
        // Init bgs
        bg = gameObject.AddComponent<TileMap>();
        map = gameObject.AddComponent<TileMap>();
        fg = gameObject.AddComponent<TileMap>();

        // Load Level data from file
        TextAsset levels = (TextAsset) Resources.Load(levelName, typeof(TextAsset));

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external references in the XML are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(levels.text);

        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("level");
        XmlNode child = null;

        // Only the first level element is used. Without one, the TileMaps are added but stay
        // unsized and empty.
        if(nodeList.Count > 0)
        {
            child = nodeList.Item(0);
        }

        if(child != null)
        {
            int w = XmlConvert.ToInt32(child.Attributes.GetNamedItem("w").Value);
		    int h = XmlConvert.ToInt32(child.Attributes.GetNamedItem("h").Value);
    
            map.setSize(w, h);
            bg.setSize(w, h);
            fg.setSize(w, h);

            // Extract the individual layer.
            foreach(XmlNode node in child.ChildNodes)
            {
                // A layer element is read only when its first child is text. Other element names
                // are ignored, and layers are filled in document order.
                if(node.Name == "active" && node.FirstChild?.NodeType == XmlNodeType.Text)
                {
                    processLayer(map, node.InnerText);
                }
                else if(node.Name == "bg" && node.FirstChild?.NodeType == XmlNodeType.Text)
                {
                    processLayer(bg, node.InnerText);
                }
                else if(node.Name == "fg" && node.FirstChild?.NodeType == XmlNodeType.Text)
                {
                    processLayer(fg, node.InnerText);
                }
            }

            // Only the active layer is simplified.
            map.simplify();
        }
	}

    /// <summary>
    /// Parses comma-separated entries, each a tile name with an optional colon and count. For
    /// example, "wall:3,-,start" appends wall three times, then '-' once, then start once. The
    /// outer loop's increment steps past each comma.
    /// </summary>
    private void processLayer(TileMap layer, string value)
    {
        for(int i = 0; i < value.Length; i++)
        {               
            string prefabName = string.Empty;
            string countStr = string.Empty;

            // Read prefab name
            for(; i < value.Length && value[i] != ':' && value[i] != ','; i++)
            {
                prefabName = prefabName + value[i];
            }

            // Reaching the end or a comma means there is no count, so one tile is appended.
            // Otherwise i steps past the colon and the characters up to the next comma are read as
            // the count.
            if(i >= value.Length || value[i] == ',')
            {
                appendTiles(layer, prefabName, 1);
            }
            else
            {
                // Read number
                i++;

                for(; i < value.Length && value[i] != ','; i++)
                {
                    countStr = countStr + value[i];
                }

                // XmlConvert.ToInt32 throws on a count that is not a whole number, which aborts
                // loading.
                appendTiles(layer, prefabName, XmlConvert.ToInt32(countStr));
            }
        }
    }

    private void appendTiles(TileMap layer, string tileName, int count)
    {
        if(tileName == "start")
        {
            // Uses the active layer's current position, whichever layer holds the start tile. The
            // camera is placed 0.34 above it, the same height the player rises by when it takes
            // off.
            Vector2 startPosition = map.getCurrentTilePosition() + new Vector2(0.2f, 0.08f);
            player.setStartPosition(startPosition);
            camera.transform.position = new Vector3(startPosition.x, startPosition.y, camera.transform.position.z) + new Vector3(0, 0.34f, 0);
        }

        layer.appendTiles(getTilePrefab(tileName), count);
    }

    private GameObject getTilePrefab(string name)
    {
        // '-' maps to no prefab. An unknown name is logged and also yields no prefab.
        if(name == "-")
        {
            return null;
        }

        foreach(GameObject prefab in tilePrefabs)
        {
            if(prefab.name == name)
            {
                return prefab;
            }
        }

        Debug.Log("Can't find " + name);

        return null;
    }

	public void Restart()
	{
        transition.Fade(TransitionController.State.FadeIn);
        restarting = true;
	}

	public void Finish()
	{
		// The restarting guard keeps NextLevel and the sound from running twice if the finish
		// trigger is hit again during the fade.
		if(!restarting)
        {
            transition.Fade(TransitionController.State.FadeIn);
            restarting = true;

			GameController.instance.NextLevel();

            audio.Play();
        }
	}

	public static PlayerController getPlayer()
	{
		return instance.player;
	}
}
