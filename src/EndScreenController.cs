/*
 * Shows the game's dove tally as collected/total once the opening fade finishes. On a tap it fades
 * out, clears the game counters and returns to the title screen.
 */
using UnityEngine;

public class EndScreenController : MonoBehaviour
{
	public TransitionController transition;
	
	private bool starting;
	private bool shouldDisplayText = true;
	private GUIText text;

	// Use this for initialization
	void Start ()
	{
		transition.Fade(TransitionController.State.FadeOut);
		text = gameObject.GetComponents<GUIText>()[0];
		text.text = GameController.instance.totalDoveCollected.ToString() + "/" + GameController.instance.totalDoveInGame.ToString();
	    text.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if(Input.GetMouseButtonDown(0) && transition.getState() == TransitionController.State.None)
        {
            transition.Fade(TransitionController.State.FadeIn);
            starting = true;
            text.enabled = false;
        }

        // shouldDisplayText makes sure the text is switched on only the first time the transition
        // is idle.
        if(transition.getState() == TransitionController.State.None && shouldDisplayText)
        {
            text.enabled = true;
            shouldDisplayText = false;
        }

        // The scene changes only after the fade started by the tap has finished.
        if(starting && transition.getState() == TransitionController.State.None)
		{
		    GameController.instance.Reset();
            Application.LoadLevel("TitleScreen");
		}
	}
}
