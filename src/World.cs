/*
 * Spins its object and fades marker images in as their points turn into a yaw band, then out again
 * past it. In play mode, Update rotates the object 40 degrees per second. When a point's yaw
 * crosses a threshold, Update starts a 0.3-second fade-and-scale coroutine for it, and each frame
 * it keeps each image at its point's X/Y. Outside play, ExecuteInEditMode makes Update place the
 * points at 0.5 local units from the center, facing outward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class World : MonoBehaviour
{
    [System.Serializable]
    public class WorldPointData
    {
        public Transform transform;
        public bool isVisible;
        public Image image;
        public bool isAnimating;
        /// <summary>
        /// Fades alpha from 0 to 1 and scale from 0.3 to 0.7 over 0.3 seconds, then sets the end
        /// values exactly, since the last frame may stop short.
        /// </summary>
        public IEnumerator makeVisible()
        {
            isVisible = true;
            // isAnimating stops Update from starting another fade until this one ends.
            isAnimating = true;
            var start = Time.time;
            var duration = .3f;
            var end = start + duration;
            while (Time.time < end)
            {
                image.color = new Color(1, 1, 1, Mathf.Lerp(0, 1, (Time.time - start) / duration));
                image.rectTransform.localScale = Vector3.Lerp(Vector3.one * .3f, Vector3.one * .7f, (Time.time - start) / duration);
                yield return new WaitForEndOfFrame();
            }
            image.rectTransform.localScale = Vector3.one * .7f;
            image.color = new Color(1, 1, 1, 1);
            isAnimating = false;
        }
        /// <summary>
        /// The reverse of makeVisible: alpha goes from 1 to 0 and scale from 0.7 to 0.3.
        /// </summary>
        public IEnumerator makeHidden()
        {
            isVisible = false;
            isAnimating = true;
            var start = Time.time;
            var duration = .3f;
            var end = start + duration;
            while (Time.time < end)
            {
                image.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, (Time.time - start) / duration));
                image.rectTransform.localScale = Vector3.Lerp(Vector3.one * .7f, Vector3.one * .3f, (Time.time - start) / duration);
                yield return new WaitForEndOfFrame();
            }
            image.rectTransform.localScale = Vector3.one * .3f;
            image.color = new Color(1, 1, 1, 0);
            isAnimating = false;
        }
    }

    public WorldPointData[] points;
    /// <summary>
    /// Each enable starts every point hidden and idle, clearing flags left behind by coroutines
    /// that stopped when the object was disabled.
    /// </summary>
    void OnEnable()
    {
        foreach (var worldPointData in points)
        {
            worldPointData.isVisible = false;
            worldPointData.isAnimating = false;
            worldPointData.image.color = new Color(1, 1, 1, 0);
        }
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (var worldPointData in points)
        {
            Gizmos.DrawSphere(worldPointData.transform.position, .1f);
        }
    }
    void Update()
    {
        if (Application.isPlaying)
        {
            transform.Rotate(Vector3.up, 40 * Time.deltaTime);

            foreach (var worldPointData in points)
            {
                if (!worldPointData.isVisible && !worldPointData.isAnimating)
                {
                    // A hidden point fades in when its yaw is strictly between 110 and 230
                    // degrees; at 150, for example, it appears.
                    if (worldPointData.transform.eulerAngles.y > 110 && worldPointData.transform.eulerAngles.y < 230)
                    {
                        StartCoroutine(worldPointData.makeVisible());
                    }
                }
                if (worldPointData.isVisible && !worldPointData.isAnimating)
                {
                    // Hiding happens only past 230, so a visible point whose yaw drops below 110
                    // stays visible until it passes 230 again.
                    if (worldPointData.transform.eulerAngles.y > 230)
                    {
                        StartCoroutine(worldPointData.makeHidden());
                    }
                }
                // Uses the point's world X and Y with Z fixed at 1.
                worldPointData.image.rectTransform.position = new Vector3(worldPointData.transform.position.x, worldPointData.transform.position.y, 1);
            }
        }
        else
        {
            foreach (var worldPointData in points)
            {
                worldPointData.transform.localPosition = Vector3.Normalize(worldPointData.transform.localPosition) / 2f;
                // Looks along the outward radius, away from the center, and then keeps only the
                // yaw so the point stays upright.
                worldPointData.transform.LookAt(2 * worldPointData.transform.position - transform.position);
                worldPointData.transform.eulerAngles = new Vector3(0, worldPointData.transform.eulerAngles.y, 0);
            }
        }
    }
}
