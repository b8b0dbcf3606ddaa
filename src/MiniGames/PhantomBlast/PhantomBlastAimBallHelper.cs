/*
 * Empty MiniGameObject subclass, declaring no fields or methods of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
    public class PhantomBlastAimBallHelper : MiniGameObject {
    }
}
