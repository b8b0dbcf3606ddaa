/*
 * Declares a MiniGameObject subclass that adds no members of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
    public class PhantomBlastAimReticle : MiniGameObject {
    }
}
