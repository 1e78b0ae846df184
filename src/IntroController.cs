/*
 * Sets landscape orientation on start. After IntroFinished starts a fade, Update checks every
 * frame and loads the Splash scene once the transition returns to idle.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public TransitionController transition;
    
    private bool starting;

    private void Awake()
    {

    }

    private void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    // Update is called once per frame
    void Update()
    {
        if (starting && transition.getState() == TransitionController.State.None)
        {
            Application.LoadLevel("Splash");
        }
    }

    public void IntroFinished()
    {
        transition.Fade(TransitionController.State.FadeIn);

        starting = true;
    }
}
