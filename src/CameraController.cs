/*
 * Moves the camera toward a point just ahead of the player on every physics step, and adds a short
 * fixed shake pattern on demand. The follow position is computed first, then the current shake
 * offset is added before the position is written.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
    public PlayerController player;

    private ShakeMovement shake;

    private Vector3 speed;
    public float cameraVelocity = 1.0f;
    public float cameraTargetDistance = 0.01f;

    public struct ShakeMovement
    {
        public Vector3 position;
        public List<Vector3> points;
        public int currentPoint;
        public float amplitude;
    }

    private void Start()
    {
        speed = new Vector3();
        shake.position = new Vector3();
        // A value of -1 marks that no shake is in progress. Shake sets it to 0.
        shake.currentPoint = -1;
        shake.amplitude = 0.02f;
        shake.points = new List<Vector3>() {new Vector2(2, 2), new Vector2(-3, 1), new Vector2(-2, -2), new Vector2(3, -3), new Vector2(-3, 0), new Vector2(-1, -1), new Vector2(2, -1)};
    }

    private void FixedUpdate()
    {
        Vector3 current = this.transform.position;
        Vector3 target = this.player.transform.position;

        Vector3 planeDirection;
        planeDirection.x = Mathf.Cos(Mathf.Deg2Rad * this.player.rigidbody2D.rotation);
        planeDirection.y = Mathf.Sin(Mathf.Deg2Rad * this.player.rigidbody2D.rotation);
        planeDirection.z = 0.0f;

        // Aims 0.3 units ahead along the player's heading, so the view leads the direction of
        // flight.
        target += planeDirection * 0.3f;

        // Follow
        Vector3 distance = target - current;
        // Closes a quarter of the remaining gap each step. A gap of 1.0 becomes 0.75, then 0.5625,
        // so the camera eases in without overshooting.
        speed = distance / 4.0f;
    
        current += speed;
        current.z = -1;

        // Shake
        UpdateShakeMovement();

        this.transform.position = current + shake.position;
    }

    protected void UpdateShakeMovement()
    {
        if(shake.currentPoint >= 0)
        {
            // Shows one pattern point per physics step, scaled by amplitude. The first point (2,
            // 2) gives an offset of (0.04, 0.04). After the seventh point the offset returns to
            // zero.
            shake.position = shake.points[shake.currentPoint] * shake.amplitude;
            shake.currentPoint++;

            if(shake.currentPoint >= shake.points.Count)
            {
                shake.currentPoint = -1;
            }
        }
        else
        {
            shake.position = Vector3.zero;
        }
    }

    public void Shake()
    {
        // Calling this mid-shake restarts the pattern from its first point.
        shake.currentPoint = 0;
    }
}
