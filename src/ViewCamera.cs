/*
 * Each frame, after other updates have run, touch input steers an orbit around viewTarget. One
 * finger adds to a rotation velocity that persists across frames, so the view keeps turning after
 * release and slows down. Two fingers pinch to change targetDistance. The camera then turns around
 * world up and pitches only within 0 to 60 degrees. Its distance eases toward the target, and it
 * is placed that far back along its own forward axis from viewTarget.
 */
using UnityEngine;

public class ViewCamera : MonoBehaviour {

    public Vector3 cursorVelocity;
    public Vector3 cursorSpeed;
    public float  targetDistance;
    public float zoomSpeed = 10.0f;

    public float  distance;
    public float minDistance = 0;
    public float maxDistance;
    public Vector2 dampening;
    public Transform viewTarget;

    private Transform camTransform;
    private float targetHeight = 0.6f;

    void Awake () 
    {
        camTransform = transform;
        cursorVelocity = Vector3.zero;
    }

    /// <summary>
    /// A pinchDist of 0 means no pinch is in progress, so the first two-finger frame only records
    /// the finger spacing instead of zooming by its full value.
    /// </summary>
    float pinchDist = 0;

    void LateUpdate () 
    {
        if (Input.touchCount == 1) 
        {
            cursorVelocity.x +=  Input.GetTouch(0).deltaPosition.x * cursorSpeed.x * 0.1f;
            cursorVelocity.y += -Input.GetTouch(0).deltaPosition.y * cursorSpeed.y * 0.1f;

        }
        
        if(Input.touchCount == 2)
        {   
            if(pinchDist == 0)
            {
                pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
            else
            {
                // Fingers moving apart reduce the distance: spacing 200 to 250 with cursorSpeed.z
                // of 2 adds (200-250)*0.01*2 = -1.
                targetDistance += ( pinchDist - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) * 0.01f * cursorSpeed.z;
                pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
            if(targetDistance < minDistance)
            {
                targetDistance = minDistance;
            }
            else if(targetDistance > maxDistance)
            {
                targetDistance = maxDistance;
            }

        }
        else{
            pinchDist = 0;
        }

        camTransform.Rotate(new Vector3 (0, cursorVelocity.x * Time.deltaTime, 0), Space.World);
        // Pitch is applied only if the resulting eulerAngles.x stays strictly between 0 and 60,
        // and a step that would cross either bound is dropped whole.
        if(camTransform.eulerAngles.x + cursorVelocity.y * Time.deltaTime < 60 )
        {
            
            if(camTransform.eulerAngles.x + cursorVelocity.y * Time.deltaTime > 0 )
            {
                camTransform.Rotate(new Vector3 (cursorVelocity.y * Time.deltaTime, 0, 0), Space.Self);
            }
        }

        // cursorVelocity.z is added here and cleared at the end of the frame, so it acts as a
        // one-off zoom offset.
        targetDistance = Mathf.Clamp (targetDistance + cursorVelocity.z, minDistance, maxDistance);
        // At 60 fps with a zoomSpeed of 10, distance covers about 17% of the remaining gap each
        // frame.
        distance = Mathf.Lerp (distance, targetDistance, Time.deltaTime* zoomSpeed);
        cursorVelocity.x = Mathf.Lerp (cursorVelocity.x, 0, Time.deltaTime* dampening.x);
        cursorVelocity.y = Mathf.Lerp (cursorVelocity.y, 0, Time.deltaTime* dampening.y);

        // extraDistance is 0 when the view is perpendicular to world Z, 0.2 at an absolute dot of 0.5, and
        // 0.4 when looking along Z.
        var extraDistance = -0.2f * (Mathf.Cos(Mathf.PI * Mathf.Abs( Vector3.Dot(GetComponent<Camera>().transform.forward,  Vector3.forward)))- 1);
        camTransform.position =  camTransform.rotation * new Vector3 (0, 0, -distance - extraDistance) + viewTarget.position;

        cursorVelocity.z = 0;
    }
}
