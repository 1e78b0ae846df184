/*
 * Controls the player bird. On each physics step it reads touches on the left or right half of the
 * screen, plus the arrow keys, and runs a three-state machine. While waiting, it sleeps until a
 * tap after the fade is done, then plays a take-off animation. While flying, it turns at a fixed
 * rate per step, moves at constant speed along its heading and drifts back toward straight down
 * when no input is held. A collision switches it to the crash state, which shakes the camera
 * through the level and asks for a restart after 45 steps.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public enum InputState
    {
        None,
        Left,
        Right,
    };

	public enum PlayerAnimation
	{
		Sleeping,
		TakingOff,
		Flying,
		Gliding,
		Twisting,
		Dead
	};

	public enum PlayerState
	{
		WaitingForStart,
		Flying,
		Awaking,
	};
	
    public LevelController level;
	public ShadowController shadow;
    public SmackController smack;
    public GameObject[] colliders;

    public GameObject sleepParticle;
    public GameObject movingSleepParticle;
	
	private PlayerAnimation currentAnimation;
	
	public Sprite[] sleepingAnimSprites;
	public Sprite[] takingOffAnimSprites;
	public Sprite[] flyingAnimSprites;
	public Sprite[] glidingAnimSprites;
	public Sprite[] twistingAnimSprites;
	public Sprite[] deadAnimSprites;
	
	private FrameAnimation sleeping = new FrameAnimation();
	private FrameAnimation takingOff = new FrameAnimation();
	private FrameAnimation flying = new FrameAnimation();
	private FrameAnimation gliding = new FrameAnimation();
	private FrameAnimation twisting = new FrameAnimation();
	private FrameAnimation dead = new FrameAnimation();
	
    private SpriteRenderer spriteRenderer;

	public float flyingVelocity = 1.0f;
	public float rotationgVelocity = 2.0f;

	/// <summary>
	/// Starts as Left, so after take-off the first left input does not count as a change and plays
	/// no twist animation, while the first right input does.
	/// </summary>
	protected InputState oldInputState = InputState.Left;
	protected InputState currentInputState;

    protected PlayerState state;
	
	public Vector2 startPosition = Vector2.zero;
	
	/// <summary>
	/// Counts physics steps in the crash state. It is never reset here, so the restart at 45 fires
	/// only once.
	/// </summary>
	protected int awakingTime;
    /// <summary>
    /// Counts steps while waiting and flying, and paces particle emission.
    /// </summary>
    protected int frameCount;
	
	protected AudioSource audio;
	
	protected AudioClip hitAudioClip;
	protected AudioClip twistAudioClip;
    
	/// <summary>
	/// UpdateControls recomputes these every step. The ...Down flags are set only for touches that
	/// began this step, and the ...Pressed flags for any touch not ended or canceled, so a new tap
	/// sets both.
	/// </summary>
	public bool leftPressed;
	public bool leftDown;
    public bool rightPressed;
	public bool rightDown;

    private void Start()
    {
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.gravityScale = 0;

		sleeping.Init(sleepingAnimSprites, 12.0f, true);
		takingOff.Init(takingOffAnimSprites, 16.0f, false);
		flying.Init(flyingAnimSprites, 12.0f, false);
		gliding.Init(glidingAnimSprites, 12.0f, false);
		twisting.Init(twistingAnimSprites, 12.0f, false);
        dead.Init(deadAnimSprites, 12.0f, true);
        
        spriteRenderer = renderer as SpriteRenderer;

        // Sfx
        audio = gameObject.AddComponent<AudioSource>();
        hitAudioClip = Resources.Load("sfx/hit") as AudioClip;
        twistAudioClip = Resources.Load("sfx/twist") as AudioClip;
    }
	
    private void FixedUpdate()
    {
        // Controls are refreshed before the state update so that the state logic sees this step's
        // touches.
        UpdateControls();
        
		switch(state)
        {
	    case PlayerState.WaitingForStart:
            UpdateWaitingForStart();
            break;

		case PlayerState.Flying:
            UpdateFlying();
            break;

		case PlayerState.Awaking:
            UpdateAwaking();
            break;
        }
    }
            
	private void UpdateControls()
    {
        leftPressed = false;
        leftDown = false;
        rightPressed = false;
		rightDown = false;
        
        // Iterate over all current touches
		foreach(Touch touch in Input.touches)
		{
            // Check for a new Tap
			if(touch.phase == TouchPhase.Began)
			{
                // Check where the touch is
				Vector2 pos = touch.position;
				
				// Screen.width / 2 is integer division, so on an odd width the middle pixel column
				// counts as right.
				if(pos.x < Screen.width / 2)
				{
					leftDown = true;
                    leftPressed = true;
				}
				else
				{
                    rightDown = true;
					rightPressed = true;
				}
			}
            // Check for held tap
            else if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{

                // Check where the touch is
				if(touch.position.x < Screen.width / 2)
				{
                    leftPressed = true;
				}
				else
				{
					rightPressed = true;
				}				
			}
        }
	}
	
	private void UpdateWaitingForStart()
	{
		if(currentAnimation == PlayerAnimation.Sleeping)
		{
			sleeping.UpdateAnimation(spriteRenderer);
			
			// Input is accepted only after the level's opening fade has finished, so taps during
			// the fade are ignored.
			if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || leftDown || rightDown)
			{
				if(level.transition.getState() == TransitionController.State.None)
				{
					currentAnimation = PlayerAnimation.TakingOff;
                    takingOff.Reset();
				}
			}
            
            emitMovingSleepParticles();
		}
		else if(currentAnimation == PlayerAnimation.TakingOff)
		{
			takingOff.UpdateAnimation(spriteRenderer);
			
			if(takingOff.IsFinished())
			{
				state = PlayerState.Flying;
				InitNextAnimation();
	            
                UpdateAnimations();
                
                // Take-off ends with a jump of 0.34 upward and light gravity switched on for the
                // flight.
                transform.position += new Vector3(0, 0.34f, 0);
                rigidbody2D.gravityScale = 0.1f;
			}
		}
        
        frameCount++;
    }
	
	private void UpdateFlying()
    {
        currentInputState = InputState.None;
        
        // Play twist sound
        if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || leftDown || rightDown)
        {
            audio.clip = twistAudioClip;
            // Every new tap or key press plays the twist sound, with pitch between 0.9 and 1.1,
            // even when it does not change direction.
            audio.pitch = 1.0f + (0.5f - Random.value) * 0.2f;
            audio.Play();
        }
        
	    if(Input.GetKey(KeyCode.LeftArrow) || leftPressed)
		{
		    currentInputState = InputState.Left;
		}
		
        // Checked after left, so when both sides are held, Right wins.
        if(Input.GetKey(KeyCode.RightArrow) || rightPressed)
        {
            currentInputState = InputState.Right;
        }

		if(currentInputState != InputState.None)
        {
			// A twist starts only when the held direction changes, so holding one side keeps
			// turning without repeating the twist.
			if(oldInputState != currentInputState)
			{
				StartTwist();
				oldInputState = currentInputState;
			}
        }

        emitSleepParticles();
        UpdateAnimations();
        UpdatePhysics();

        frameCount++;
    }

    private void UpdateAwaking()
    {
        dead.UpdateAnimation(spriteRenderer);
        
        awakingTime++;

        // Exact equality plus the never-reset counter means Restart is requested once per crash.
        if(awakingTime == 45)
        {
            level.Restart();
        }
    }
	
    private void UpdatePhysics()
    {
        Vector2 velocity = Vector2.zero;
        
        if(currentInputState == InputState.Left)
        {
            // Left raises the angle (a counterclockwise turn) and right lowers it, by
            // rotationgVelocity degrees per step.
            MoveLeft();
        }
        
        if(currentInputState == InputState.Right)
        {
			MoveRight();
        }

        // Rotation is wrapped into [0, 360) before the heading is derived. Velocity is then
        // replaced outright with flyingVelocity along that heading.
        rigidbody2D.rotation = Mathf.Repeat(rigidbody2D.rotation, 360.0f);
        velocity.x = Mathf.Cos(Mathf.Deg2Rad * rigidbody2D.rotation) * flyingVelocity;
        velocity.y = Mathf.Sin(Mathf.Deg2Rad * rigidbody2D.rotation) * flyingVelocity;

        rigidbody2D.velocity = velocity;

        // Autocorrect remaining angle
        if(currentInputState == InputState.None)
        {
            float angle = rigidbody2D.rotation;

            // With no input, the heading drifts toward 270 degrees (straight down) by the shorter
            // way. This correction runs after velocity is set, so it takes effect on the next
            // step. Starting from 0, it goes to -2, wraps to 358 on the next step and falls to
            // 272. Starting from 180, it rises. Within rotationgVelocity of 270 it snaps to
            // exactly 270, which stops it oscillating.
            if(angle > 270.0f || angle < 90.0f)
            {
                rigidbody2D.rotation -= rotationgVelocity;
            }
            else
            {
                rigidbody2D.rotation += rotationgVelocity;
            }
            
            if(rigidbody2D.rotation >= 270.0f - rotationgVelocity && rigidbody2D.rotation <= 270.0f + rotationgVelocity)
            {
                rigidbody2D.rotation = 270.0f;
            }
        }
    }

	/// <summary>
	/// Flying, gliding and twisting do not loop, so whenever one finishes a fresh random choice
	/// between gliding and flying is made. Twisting is reset by StartTwist instead.
	/// </summary>
	private void UpdateAnimations()
	{
		if(currentAnimation == PlayerAnimation.Flying)
        {
            flying.UpdateAnimation(spriteRenderer);
            
            if(flying.IsFinished())
            {
                InitNextAnimation();
            }
		}
		else if(currentAnimation == PlayerAnimation.Gliding)
		{
            gliding.UpdateAnimation(spriteRenderer);
			
			if(gliding.IsFinished())
			{
                InitNextAnimation();
			}
		}
		else if(currentAnimation == PlayerAnimation.Twisting)
		{
            twisting.UpdateAnimation(spriteRenderer);
			
			if(twisting.IsFinished())
			{
                InitNextAnimation();
			}
		}
	}

	private void InitNextAnimation()
    {
        flying.Reset();
        gliding.Reset();

        currentAnimation = Random.value > 0.5f ? PlayerAnimation.Gliding : PlayerAnimation.Flying;
    }

    private void MoveLeft()
    {
		rigidbody2D.rotation = rigidbody2D.rotation + rotationgVelocity;
    }

    private void MoveRight()
    {
		rigidbody2D.rotation = rigidbody2D.rotation - rotationgVelocity;
    }
    
    private void OnCollisionEnter2D(Collision2D collision)
    {
		// Only a collision while flying triggers the crash. The state change makes later contacts
		// do nothing.
		if(state == PlayerState.Flying)
		{
			// Only the first contact point is used for the impact effect.
			ContactPoint2D point = collision.contacts[0];
			smack.PlayEffect(point.point);

            state = PlayerState.Awaking;
            currentAnimation = PlayerAnimation.Dead;
			level.StartAwakingSequence();

            // Some gravity lets the bird fall during the crash state, and switching off the listed
            // colliders stops it from hitting more objects.
            rigidbody2D.gravityScale = 0.2f;

            foreach(GameObject o in colliders)
            {
                o.collider2D.enabled = false;
            }

            audio.clip = hitAudioClip;
            audio.Play();
		}
    }
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		// Touching a trigger tagged Finish ends the level. LevelController ignores repeated calls.
		if(other.tag == "Finish")
		{
			level.Finish();
		}
	}

	public void setStartPosition(Vector2 p)
	{
		startPosition = p;
		this.transform.position = p;
	}

    // Particles
    private void emitSleepParticles()
    {
        // Every fifth counted step, a particle spawns 0.17 ahead along the heading turned by 30
        // degrees, with up to 0.05 jitter per axis. It is destroyed after 0.8 s.
        if(frameCount % 5 == 0)
        {
            GameObject particle = Instantiate(sleepParticle) as GameObject;
            Vector3 offset = Vector3.zero;
            Vector3 angles = transform.eulerAngles;

            offset.x = Mathf.Cos((angles.z + 30.0f) * Mathf.Deg2Rad) * 0.17f + (0.5f - Random.value) * 0.1f;
            offset.y = Mathf.Sin((angles.z + 30.0f) * Mathf.Deg2Rad) * 0.17f + (0.5f - Random.value) * 0.1f;
            particle.transform.position = transform.position + offset;

            Destroy(particle, 0.8f);
        }
    }

    private void emitMovingSleepParticles()
    {
        // Every 35th step while sleeping, a particle spawns just above the bird.
        if(frameCount % 35 == 0)
        {
            GameObject particle = Instantiate(movingSleepParticle) as GameObject;
            Vector3 offset = Vector3.zero;

            offset.x = 0.1f + (0.5f - Random.value) * 0.08f;
            offset.y = 0.25f;

            particle.transform.position = transform.position + offset;

            Destroy(particle, 0.8f);
        }
    }

    // Animation
    public PlayerAnimation getCurrentAnimation()
    {
		return currentAnimation;
    }

    /// <summary>
    /// Returns the raw index stored by the current FrameAnimation. For a finished non-looping
    /// animation, this can exceed its sprite count.
    /// </summary>
    public int getCurrentAnimationFrameIndex()
    {
        if(currentAnimation == PlayerAnimation.Flying)
        {
            return flying.getIndex();
        }
        else if(currentAnimation == PlayerAnimation.Gliding)
        {
            return gliding.getIndex();
        }
        else if(currentAnimation == PlayerAnimation.Twisting)
        {
            return twisting.getIndex();
        }
        else if(currentAnimation == PlayerAnimation.Sleeping)
        {
            return sleeping.getIndex();
        }
        else if(currentAnimation == PlayerAnimation.TakingOff)
        {
            return takingOff.getIndex();
        }
        else if(currentAnimation == PlayerAnimation.Dead)
        {
            return dead.getIndex();
        }

        return -1;
    }

    public void StartTwist()
    {
        // Ignored while already twisting, so a direction change mid-twist neither restarts the
        // twist nor replays the sound.
        if(currentAnimation != PlayerAnimation.Twisting)
        {
            twisting.Reset();
            currentAnimation = PlayerAnimation.Twisting;

            audio.clip = twistAudioClip;
            audio.Play();
        }
    }
	
    public PlayerState getState()
    {
        return state;
    }
}
