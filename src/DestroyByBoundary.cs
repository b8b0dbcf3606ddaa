/*
 * A trigger volume that removes any balloon entering it, with no pop sound or burst effect.
 */
using UnityEngine;

public class DestroyByBoundary : MonoBehaviour  {

    void OnTriggerEnter(Collider other)
    {
        MiniGames.PopN.BalloonMover     mover       = other.gameObject.GetComponent<MiniGames.PopN.BalloonMover>();

        mover.PopBalloon(MiniGames.PopN.PoppedType.RemoveIt);
    }
}
