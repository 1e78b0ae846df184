/*
 * Fades out on Start, counts down 90 Update calls, requests a fade-in, then loads TitleScreen once
 * the transition reports None.
 */
using UnityEngine;

public class SplashController : MonoBehaviour 
{
	public TransitionController transition;

	private bool starting = false;

	int timeCount = 90;
	void Start()
	{
		transition.Fade(TransitionController.State.FadeOut);
	}
	
	// Update is called once per frame
	void Update()
	{
		if(timeCount > 0)
		{
			timeCount -= 1;
			// If the fade-out is still running here, Fade ignores the request, and the scene loads
			// as soon as the fade-out ends.
			if(timeCount <= 0)
			{
				transition.Fade(TransitionController.State.FadeIn);
				starting = true;
			}
		}
		if(starting)
		{
			if(transition.getState() == TransitionController.State.None)
			{
				Application.LoadLevel("TitleScreen");
			}
		}
	}
}
