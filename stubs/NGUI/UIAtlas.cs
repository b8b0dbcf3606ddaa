// Replacement for the NGUI library's UIAtlas: written from the game's calls, not from the
// library's source. An atlas of sprite images; the game only refers to one, so it holds nothing.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
