using UnityEngine;

/// <summary>
/// Attaches an object to another transform.
/// For example, attaching a Photo Op camera to a critter.
/// </summary>
public class AttachTo : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        // Without a target the object stays where it is.
        if(target)
        {
            // Position stuff
            transform.position = target.position;
        }
    }
}
