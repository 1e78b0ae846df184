/*
 * Drives one dove. It sits animating in place until the player bird comes within reach. It then
 * joins and trails the player with damped, jittery steering, and flees while the player is in its
 * crash state. Its shadow is a separate object whose animation frame is copied from the dove's own
 * frame every update. Starting a dove adds it to the level's dove total on the shared
 * GameController, and joining adds it to the level's collected count.
 */
using UnityEngine;

public class BirdController : MonoBehaviour
{
    public enum State { Idle, Flying };

    public PlayerController player;

    public GameObject shadowPrefab;

    public Sprite[] idleAnimSprites;
    public Sprite[] flyingAnimSprites;

    public Sprite[] idleShadowAnimSprites;
    public Sprite[] flyingShadowAnimSprites;

    private FrameAnimation idle = new FrameAnimation();
    private FrameAnimation flying = new FrameAnimation();

    private FrameAnimation idleShadow = new FrameAnimation();
    private FrameAnimation flyingShadow = new FrameAnimation();

    private SpriteRenderer spriteRenderer;
    private SpriteRenderer shadowSpriteRenderer;
    
    private State currentState;

    /// <summary>
    /// Joining radius. Once flying, the dove steers only while at least half this distance (0.3)
    /// away, so it hovers loosely around the player instead of sitting on it.
    /// </summary>
    private float distanceToPlayerThreshold = 0.6f;
    private float birdRandomnessFactor = 2.4f;
    
    /// <summary>
    /// Every frame the velocity is multiplied by drag and then gains followAcceleration times a
    /// roughly unit vector. Without jitter, speed settles where v = 0.9v + 0.12, that is 1.2. This
    /// runs in Update, so the rate depends on frame rate, which GameController targets at 60.
    /// </summary>
    private float drag = 0.9f;
    private float followAcceleration = 0.12f;

    private GameObject shadow;

    protected AudioSource audio;

    // Use this for initialization
    void Start()
    {
        player = LevelController.getPlayer();

        // Img Animation
        idle.Init(idleAnimSprites, 12.0f, true);
        // A random offset of up to ten seconds keeps doves in the same level from flapping in
        // sync.
        idle.setFrameOffset(Random.value * 10.0f);

        flying.Init(flyingAnimSprites, 12.0f, true);
        flying.setFrameOffset(Random.value * 10.0f);

        idleShadow.Init(idleShadowAnimSprites, 12.0f, true);
        flyingShadow.Init(flyingShadowAnimSprites, 12.0f, true);

        spriteRenderer = renderer as SpriteRenderer;

        // Move Dove
        transform.position += new Vector3(0.0f, -0.03f, -0.1f);
        if(Random.value > 0.5f)
        {
            transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }

        // The collider stays off while the dove is idle and is enabled only when the dove joins.
        collider2D.enabled = false;

        shadow = Instantiate(shadowPrefab) as GameObject;
        // This offset lasts only until the first Update, which repositions the shadow.
        shadow.transform.position = transform.position + new Vector3(0.4f, 0.4f, 0.0f);
        shadowSpriteRenderer = shadow.renderer as SpriteRenderer;

        // Sfx
        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/bird") as AudioClip;

        // Runs once per dove each time the level loads. NextLevel folds this count into the game
        // total.
        GameController.instance.totalDoveInLevel++;
    }

    // Update is called once per frame
    void Update()
    {
        if(currentState == State.Idle)
        {
            idle.UpdateAnimation(spriteRenderer);
            idleShadow.Animate(shadowSpriteRenderer, idle.getIndex());

            // A dove never returns to Idle, so doveCollectedInLevel rises at most once per dove.
            if(Vector2.Distance(transform.position, player.transform.position) < distanceToPlayerThreshold)
            {
                currentState = State.Flying;
                collider2D.enabled = true;

                Chirp();

                GameController.instance.doveCollectedInLevel++;
            }
        }
        else if(currentState == State.Flying)
        {
            flying.UpdateAnimation(spriteRenderer);
            flyingShadow.Animate(shadowSpriteRenderer, flying.getIndex());

            if(Vector2.Distance(transform.position, player.transform.position) >= distanceToPlayerThreshold / 2)
            {
                Vector2 acceleration = player.transform.position - transform.position;

                // Facing is updated only when the player is more than 0.3 away horizontally or the
                // dove moves faster than 0.2 sideways. This keeps a nearly still dove from
                // flipping every frame. The sprite is flipped by the sign of its horizontal
                // velocity.
                if(Mathf.Abs(acceleration.x) > 0.3f || Mathf.Abs(rigidbody2D.velocity.x) > 0.2f)
                {
                    if(rigidbody2D.velocity.x > 0.0f)
                    {
                        transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                }

                acceleration.Normalize();
                // Each component gains jitter in (-1.2, 1.2], which is larger than the unit
                // direction itself, so the flock wanders visibly.
                acceleration.x += (0.5f - Random.value) * birdRandomnessFactor;
                acceleration.y += (0.5f - Random.value) * birdRandomnessFactor;
                
                rigidbody2D.velocity *= drag;
                // While the player is crashing, the pull is reversed and the doves move away from
                // it.
                if(player.getState() == PlayerController.PlayerState.Awaking)
                {
                    rigidbody2D.velocity -= acceleration * followAcceleration;
                }
                else
                {
                    rigidbody2D.velocity += acceleration * followAcceleration;
                }
            }
        }

        // The shadow sits slightly right of and below the dove, one unit further along z, and
        // mirrors the dove's facing.
        shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 1);
        shadow.transform.localScale = transform.localScale;
    }

    private void Chirp()
    {
        audio.volume = 1.0f;
        // Pitch varies between 0.75 and 1.25, so repeated chirps sound different.
        audio.pitch = 1.0f + (0.5f - Random.value) * 0.5f;
        audio.Play();
    }
}
