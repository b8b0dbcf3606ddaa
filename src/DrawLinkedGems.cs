/*
 * Draws editor gizmos: a sphere of sphereSize at this object's position and, only when nextGem is
 * assigned, a line from here to that object.
 */
using UnityEngine;

public class DrawLinkedGems : MonoBehaviour {

    public GameObject nextGem;

    public float sphereSize = 0.5f;
    public Color sphereColor = Color.white;
    public Color lineColor = Color.blue;

    void OnDrawGizmos() {

        Gizmos.color = sphereColor;
        Gizmos.DrawSphere(this.transform.position, sphereSize);

        if (nextGem) {

            Gizmos.color = lineColor;
            Gizmos.DrawLine(this.transform.position, nextGem.transform.position);
        }
    }
}
