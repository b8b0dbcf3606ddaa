/*
 * A trigger that tells an entering balloon it has left the screen.
 */
using UnityEngine;

public class ExitScreenBoundary : MonoBehaviour {
    void OnTriggerEnter(Collider other)
    {
        MiniGames.PopN.BalloonMover     mover       = other.gameObject.GetComponent<MiniGames.PopN.BalloonMover>();
        mover.ExitScreen();
    }
}
