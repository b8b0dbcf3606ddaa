/*
 * Base for den items, holding accessory info that subclasses set.
 */
using UnityEngine;

public class DenItemBase : ManagedBehaviour {

    public DenAccessoryInfo denAccessoryInfo { get; protected set; }
}
