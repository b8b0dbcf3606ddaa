// Replacement for the NGUI library's UIDragDropContainer: written from the game's calls, not from
// the library's source. Marks an object that dragged items may be dropped on; it holds nothing.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
}
