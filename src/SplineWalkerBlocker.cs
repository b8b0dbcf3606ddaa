/*
 * Restarts any BezierSplineWalker whose collider enters this object's required box collider
 * trigger.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SplineWalkerBlocker : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        BezierSplineWalker walker = other.GetComponent<BezierSplineWalker>();
        if (walker != null)
        {
            walker.Restart();
        }
    }
}
