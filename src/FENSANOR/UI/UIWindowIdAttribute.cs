/*
 * Empty PropertyAttribute that serialized fields can be tagged with.
 */
using UnityEngine;

namespace FENSANOR.UI
{
    public class UIWindowIdAttribute : PropertyAttribute
    {
    }
}
