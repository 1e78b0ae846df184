/*
 * Starts with a fade-out, begins a fade-in on a left click while the transition is idle, loads
 * Level once it ends, and now and then plays a bird call.
 */
using UnityEngine;

public class TitleScreenController : MonoBehaviour 
{
	public TransitionController transition;
	private bool starting = false;

	protected AudioSource audio;

	void Start()
	{
		transition.Fade(TransitionController.State.FadeOut);

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/bird") as AudioClip;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if(Input.GetMouseButtonDown(0) && transition.getState() == TransitionController.State.None) 
		{
			transition.Fade(TransitionController.State.FadeIn);
			starting = true;
		}
		
		if(starting)
		{
			if(transition.getState() == TransitionController.State.None)
			{
				Application.LoadLevel("Level");
			}
		}

		// Time in hundredths of a second; the call plays only on frames that land on these exact
		// values.
		int current = (int)(Time.timeSinceLevelLoad*100);
		if(current % 200 == 0 || current % 78 == 24)
		{
			if(!audio.isPlaying)
			{
				audio.volume = 1.0f;
				// Pitch ranges from 0.75 to 1.25; Random.value 0.1 gives 1.2.
				audio.pitch = 1.0f + (0.5f - Random.value)*0.5f;
				audio.Play();
			}
		}
	}
}
