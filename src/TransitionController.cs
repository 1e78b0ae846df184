/*
 * Covers the screen with a grid of tiles parented to the camera and plays one shared frame
 * animation on all of them: FadeIn shows the tiles and animates them in, and FadeOut animates them
 * away and then hides them. Fade starts a transition only when the state is None and is ignored
 * otherwise, and getState lets scene controllers wait for None before acting. displayLevelText
 * shows a level label for 30 frames while holding the fade-out at its start.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransitionController : MonoBehaviour 
{
	public enum State
	{
		None,
		FadeIn,
		FadeOut,
	};
	
	public GameObject camera;
	public GameObject transitionTilePrefab;
	public Sprite[] inSprites;
	public Sprite[] outSprites;

	public GameObject[] levelTextSprites;

	protected int w;
	protected int h;
	protected State state;
	protected FrameAnimation transitionIn = new FrameAnimation();
	protected FrameAnimation transitionOut = new FrameAnimation();

	protected List<GameObject> tiles = new List<GameObject>();

	protected int displayTextTime;
	protected GameObject levelText;

	void Start()
	{
		transitionIn.Init(inSprites, 24.0f, false);
		transitionOut.Init(outSprites, 24.0f, false);

		// This is the number of tiles across the camera's view height (orthographicSize is half of
		// it) plus 4. A size of 1.2 gives 4 + 15 = 19 rows, and a 1280x720 screen gives
		// 19*1280/720 = 33 columns by integer division.
		h = 4 + (int)(camera.camera.orthographicSize/0.16f * 2);
		w = h * Screen.width / Screen.height;

		for(int i = 0; i < w*h; i++)
		{
			float x = i%w*0.16f - w*0.16f/2;
			float y = i/w*0.16f - h*0.16f/2;
			GameObject tileObject = Object.Instantiate(transitionTilePrefab) as GameObject;
			// Positions are centered on the world origin; setting parent afterwards keeps that
			// world position.
			tileObject.transform.position = new Vector3(x, y, -9.5f);
		
			tileObject.transform.parent = camera.transform;
			
			SpriteRenderer spriteRenderer = tileObject.renderer as SpriteRenderer;
			spriteRenderer.enabled = false;
			
			tiles.Add(tileObject);
		}
	}

	void Update() 
	{
		if(state == State.FadeIn)
		{
			transitionIn.UpdateAnimation();
			
			foreach(GameObject tileObject in tiles)
			{
				SpriteRenderer spriteRenderer = tileObject.renderer as SpriteRenderer;
			
				if(!transitionIn.IsFinished())
				{
					spriteRenderer.enabled = true;
					transitionIn.Animate(spriteRenderer, transitionIn.getIndex());
				}
			}
			
			// Tiles stay enabled after the fade-in finishes, so the screen stays covered.
			if(transitionIn.IsFinished())
			{
				state = State.None;
			}
		}
		else if(state == State.FadeOut)
		{
			if(displayTextTime > 0)
			{
				displayTextTime -= 1;
				if(displayTextTime <= 0)
				{
					levelText.renderer.enabled = false;
				}
				// Resetting on each counted frame holds the fade-out at its first frame until the
				// text time runs out.
				transitionOut.Reset();
			}
			else
			{
				transitionOut.UpdateAnimation();
			}
			
			foreach(GameObject tileObject in tiles)
			{
				SpriteRenderer spriteRenderer = tileObject.renderer as SpriteRenderer;
			
				if(transitionOut.IsFinished())
				{
					spriteRenderer.enabled = false;
				}
				else
				{
					spriteRenderer.enabled = true;
					transitionOut.Animate(spriteRenderer, transitionOut.getIndex());
				}
			}
			
			if(transitionOut.IsFinished())
			{
				state = State.None;
			}
		}
	}

	public void Fade(State state)
	{
		if(this.state == State.None)
		{
			this.state = state;
			if(state == State.FadeIn)
			{
				transitionIn.Reset();
			}
			else if(state == State.FadeOut)
			{
				transitionOut.Reset();
			}
		}
	}

	public State getState()
	{
		return state;
	}

	public void addOffset(Vector3 offset)
	{
		foreach(GameObject tileObject in tiles)
		{
			tileObject.transform.position += offset;
		}
	}

	public void displayLevelText()
	{
		displayTextTime = 30;
		levelText = Object.Instantiate(levelTextSprites[GameController.instance.getCurrentLevel()]) as GameObject;
		levelText.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, -0.6f);
		Fade(State.FadeOut);
	}
}
