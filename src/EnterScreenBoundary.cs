/*
 * A trigger that tells an entering balloon it has come on screen.
 */
using UnityEngine;

public class EnterScreenBoundary : MonoBehaviour {
    void OnTriggerEnter(Collider other)
    {
        MiniGames.PopN.BalloonMover     mover       = other.gameObject.GetComponent<MiniGames.PopN.BalloonMover>();
        mover.EnterScreen();
    }
}
