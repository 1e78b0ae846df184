/*
 * Draws a shadow copy of the player: every frame it moves to the player's position plus a fixed
 * offset, copies the player's rotation, and shows the frame of its own sprite set that matches the
 * player's current animation and frame index. The six FrameAnimation fields are set up once in
 * Start from the matching sprite arrays, and Update needs player to be assigned.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour 
{
	public PlayerController player;

	public Sprite[] sleepingAnimSprites;
	public Sprite[] takingOffAnimSprites;
	public Sprite[] flyingAnimSprites;
	public Sprite[] glidingAnimSprites;
	public Sprite[] twistingAnimSprites;
	public Sprite[] deadAnimSprites;
	
	private SpriteRenderer spriteRenderer;
	
	private FrameAnimation sleeping = new FrameAnimation();
	private FrameAnimation takingOff = new FrameAnimation();
	private FrameAnimation flying = new FrameAnimation();
	private FrameAnimation gliding = new FrameAnimation();
	private FrameAnimation twisting = new FrameAnimation();
	private FrameAnimation dead = new FrameAnimation();

	void Start()
	{
		sleeping.Init(sleepingAnimSprites, 12.0f, false);
		takingOff.Init(takingOffAnimSprites, 12.0f, false);
		flying.Init(flyingAnimSprites, 12.0f, false);
		gliding.Init(glidingAnimSprites, 12.0f, false);
		twisting.Init(twistingAnimSprites, 12.0f, false);
		dead.Init(deadAnimSprites, 12.0f, false);

		spriteRenderer = renderer as SpriteRenderer;
	}
	
	void Update () 
	{
		// The (0.08, -0.08) offset shifts the shadow right and down from the player, and the 1.5 z
		// offset gives it a z value 1.5 greater than the player's.
		transform.position = player.transform.position + new Vector3(0.08f, -0.08f, 1.5f);
		transform.eulerAngles = player.transform.eulerAngles;
		
		
		int frameIndex = player.getCurrentAnimationFrameIndex();
		
		// A negative index skips the update, so the sprite from the last valid frame stays on
		// screen.
		if(frameIndex >=0)
		{
			if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Flying)
			{
				flying.Animate(spriteRenderer, frameIndex);
			}
			else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Gliding)
			{
				gliding.Animate(spriteRenderer, frameIndex);
			}
			else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Twisting)
			{
				twisting.Animate(spriteRenderer, frameIndex);
			}
			else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Sleeping)
			{
				sleeping.Animate(spriteRenderer, frameIndex);
			}
			else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.TakingOff)
			{
				takingOff.Animate(spriteRenderer, frameIndex);
			}
			else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Dead)
			{
				dead.Animate(spriteRenderer, frameIndex);
			}
		}
	}
}
