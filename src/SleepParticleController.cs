/*
 * Loops sprites by time since Start and adds speed to the position every frame, so how far it
 * travels depends on frame rate.
 */
using UnityEngine;

public class SleepParticleController : MonoBehaviour 
{
	public Sprite[] sprites;

	public Vector3 speed = Vector3.zero;

	public float framesPerSecond;

	private SpriteRenderer spriteRenderer;
	private float startTime;

	// Use this for initialization
	void Start () 
	{
		spriteRenderer = renderer as SpriteRenderer;		
		startTime = Time.timeSinceLevelLoad;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float delta = Time.timeSinceLevelLoad - startTime;
		// Example: 8 fps after 1.3 s gives 10, which wraps to 2 with 4 sprites; an empty array
		// makes the modulo throw.
		int index = (int)(delta*framesPerSecond);
		index = index%sprites.Length;
		
		spriteRenderer.sprite = sprites[index];
		
		transform.position += speed;
	}
}
