/*
 * Picks a sprite from an array using elapsed level time, frames per second and an optional time
 * offset. UpdateAnimation computes the frame from the clock and shows it. Animate shows a frame
 * index supplied by the caller. Reset restarts the clock that UpdateAnimation and IsFinished
 * measure from.
 */
using UnityEngine;

public class FrameAnimation
{
    private Sprite[] sprites;
    private float framesPerSecond;
    private float startTime;
    private bool loop;

    private int index;
    private float offset;
    
    public void Init(Sprite[] sprites, float framesPerSecond, bool loop)
    {
        this.sprites = sprites;
        this.framesPerSecond = framesPerSecond;
        this.loop = loop;
        // Time.timeSinceLevelLoad restarts on each scene load, so the clock is relative to the
        // current scene.
        this.startTime = Time.timeSinceLevelLoad;
    }
    
    public void UpdateAnimation()
    {
        float passed = Time.timeSinceLevelLoad - startTime + offset;
        // The index is the whole number of frames elapsed. At 12 fps, 0.5 s gives 6; with 4
        // sprites and looping on, that wraps to 2.
        index = (int) (passed * this.framesPerSecond);

        if(!loop && index >= sprites.Length)
        {
            return;
        }
        
        index = index % sprites.Length;
    }

    public void UpdateAnimation(SpriteRenderer renderer)
    {
        float passed = Time.timeSinceLevelLoad - startTime + offset;
        index = (int) (passed * this.framesPerSecond);

        if(index < 0)
        {
            index = 0;
        }
        
        // Past the end of a non-looping animation, the renderer is left unchanged, so the last
        // frame shown stays up, while index keeps the unwrapped value.
        if(!loop && index >= sprites.Length)
        {
            return;
        }

        index = index % sprites.Length;

        renderer.sprite = sprites[index];
    }

    public void Animate(SpriteRenderer renderer, int index)
    {
        if(index < 0)
        {
            index = 0;
        }
        
        // The modulo lets a caller pass the index of an animation with a different frame count.
        this.index = index % sprites.Length;
        renderer.sprite = sprites[this.index];
    }
    
    public bool IsFinished()
    {
        if(loop)
        {
            return false;
        }

        float passed = Time.timeSinceLevelLoad - startTime;
        int currentIndex = (int) (passed * this.framesPerSecond);

        if(currentIndex >= sprites.Length)
        {
            return true;
        }

        return false;
    }

    public void Reset()
    {
        this.startTime = Time.timeSinceLevelLoad;
    }
    
    public int getIndex()
    {
        return this.index;
    }

    public void setFrameOffset(float offset)
    {
        this.offset = offset;
    }
}
