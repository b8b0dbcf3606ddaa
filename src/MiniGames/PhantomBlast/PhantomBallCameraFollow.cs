/*
 * Subclass of MiniGameObject with no members beyond what it inherits.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
    public class PhantomBallCameraFollow : MiniGameObject {
    }
}
