/*
 * Component carrying only one inspector-assigned Texture2D field.
 */
using UnityEngine;

public class DenMusic : MonoBehaviour
{
    public Texture2D shopIcon;
}
