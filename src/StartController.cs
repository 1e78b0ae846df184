/*
 * Runs the start prompt: while the player is WaitingForStart it loops an idle animation, and on
 * the first frame after the player leaves that state it launches two key objects apart with
 * gravity, force and opposite torque, plays a sound, and plays its disappearing animation once
 * before hiding. The keys are spawned hidden and weightless in Start, placed relative to this
 * object's already shifted position.
 */
using UnityEngine;

public class StartController : MonoBehaviour 
{
	public Sprite[] idleAnimSprites;
	public Sprite[] disapearingAnimSprites;
	
	public GameObject leftKeyPrefab;
	public GameObject rightKeyPrefab;
	private GameObject leftKey;
	private GameObject rightKey;

	private SpriteRenderer spriteRenderer;
	
	private FrameAnimation idle = new FrameAnimation();
	private FrameAnimation disapearing = new FrameAnimation();

	private PlayerController.PlayerState oldPlayerState;

	protected AudioSource audio;
	
	void Start()
	{
		transform.position += new Vector3(-0.08f, 0.08f, 0);

		idle.Init(idleAnimSprites, 12.0f, true);
		disapearing.Init(disapearingAnimSprites, 12.0f, false);

		spriteRenderer = renderer as SpriteRenderer;
		leftKey = Object.Instantiate(leftKeyPrefab) as GameObject;
		leftKey.transform.position = transform.position + new Vector3(0.08f, -0.17f, -0.1f);
		leftKey.rigidbody2D.gravityScale = 0.0f;
		leftKey.renderer.enabled = false;

		rightKey = Object.Instantiate(rightKeyPrefab) as GameObject;
		// The right key sits 0.36 further right than the left key (0.44 against 0.08).
		rightKey.transform.position = transform.position + new Vector3(0.08f*5.5f, -0.17f, -0.1f);
		rightKey.rigidbody2D.gravityScale = 0.0f;
		rightKey.renderer.enabled = false;

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/start") as AudioClip;
	}
	
	void Update () 
	{
		if(LevelController.getPlayer().getState() == PlayerController.PlayerState.WaitingForStart)
		{
			idle.UpdateAnimation(spriteRenderer);
		}
		else 
		{
			// oldPlayerState holds the previous frame's state, so this block runs only on the
			// frame the player leaves WaitingForStart.
			if(oldPlayerState == PlayerController.PlayerState.WaitingForStart)
			{
				disapearing.Reset();
				rightKey.rigidbody2D.gravityScale = 0.3f;
				rightKey.rigidbody2D.AddForce(new Vector2(20,20));
				rightKey.rigidbody2D.AddTorque(-500);
				rightKey.renderer.enabled = true;

				leftKey.rigidbody2D.gravityScale = 0.3f;
				leftKey.rigidbody2D.AddForce(new Vector2(-20,20));
				leftKey.rigidbody2D.AddTorque(+500);
				leftKey.renderer.enabled = true;

				audio.Play();
		}
			if(!disapearing.IsFinished())
			{
				disapearing.UpdateAnimation(spriteRenderer);
			}
			else 
			{
				spriteRenderer.enabled = false;
			}
		}
		
		// Stored after the checks above so the next frame can detect the state change.
		oldPlayerState = LevelController.getPlayer().getState();
	}
}
