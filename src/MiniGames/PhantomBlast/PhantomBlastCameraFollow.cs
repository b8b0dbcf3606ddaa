/*
 * Declares an empty MiniGameObject subclass that adds no behaviour of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastCameraFollow : MiniGameObject
	{
	}
}
