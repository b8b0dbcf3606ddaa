/*
 * Holds one den item's saved state: inventory ID, placed flag, def and four color IDs, position
 * and rotation. Positions travel as shorts in hundredths of a unit, and rotations as three 9-bit
 * degree fields packed into one int. The static helpers convert both ways, and AddToServerResponse
 * writes a placed item's values in that encoded form.
 */
using UnityEngine;
using System.Collections.Generic;

public class DenItemState
{
    /// <summary>
    /// Positions closer than this count as equal in IsDifferent, which is ten steps of the 0.01
    /// position encoding.
    /// </summary>
    public const float DIST_CHECK = 0.1f;

    public string defID;

    public string color1DefID;
    public string color2DefID;
    public string color3DefID;
    public string color4DefID;
    public int invID;
    public bool inUse;
    public Vector3 position;
    public Vector3 rotation;

    public DenItemState(int inInvID, bool inInUse, 
                        string inDefID, 
                        string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID,
                        Vector3 inPosition, Vector3 inRotation)
    {
        invID = inInvID;
        inUse = inInUse;
        defID = inDefID;

        color1DefID = inColor1DefID;
        color2DefID = inColor2DefID;
        color3DefID = inColor3DefID;
        color4DefID = inColor4DefID;
        
        position = inPosition;
        rotation = inRotation;
    }

    /// <summary>
    /// Takes encoded positions; for example, inXPos 123 gives x 1.23.
    /// </summary>
    public DenItemState(int inInvID,
        bool inInUse,
        string inDefID,
        string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID,
        short inXPos, short inYPos, short inZPos,
        Vector3 inRotation)
    {
        invID = inInvID;
        inUse = inInUse;
        defID = inDefID;

        color1DefID = inColor1DefID;
        color2DefID = inColor2DefID;
        color3DefID = inColor3DefID;
        color4DefID = inColor4DefID;
        
        position = new Vector3(PositionShortToFloat(inXPos), PositionShortToFloat(inYPos), PositionShortToFloat(inZPos));

        rotation = inRotation;
    }

    /// <summary>
    /// Empty, unplaced state for the given inventory slot.
    /// </summary>
    public DenItemState(int inInvID)
    {
        invID = inInvID;
        inUse = false;
        defID = string.Empty;
 
        color1DefID = string.Empty;
        color2DefID = string.Empty;
        color3DefID = string.Empty;
        color4DefID = string.Empty;
       
        position = Vector3.zero;
        rotation = Vector3.zero;
    }

    /// <summary>
    /// Appends den inventory id 0, invID and the placed flag. Placed items also add x, y and z as
    /// shorts, the packed rotation and the literal "off". Example: position (1.5, 0, -2) is written
    /// as 150, 0, -200.
    /// </summary>
    public void AddToServerResponse(ref List<string> response)
    {
        response.Add("0"); // Den inv id (0 == den)
        response.Add(invID.ToString());
        response.Add(inUse ? "1" : "0");
        if (inUse)
        {
            response.Add(PositionFloatToShort(position.x).ToString());
            response.Add(PositionFloatToShort(position.y).ToString());
            response.Add(PositionFloatToShort(position.z).ToString());

            response.Add(PackRotation(rotation).ToString());
            response.Add("off"); // we don't really use this yet
        }
    }
    /// <summary>
    /// Compares only placement, position and rotation; def and color IDs are ignored. Position
    /// allows a 0.1 distance, while rotation uses Unity's approximate Vector3 equality.
    /// </summary>
    public static bool IsDifferent(DenItemState inState1, DenItemState inState2)
    {
        if (inState1.inUse != inState2.inUse)
        {
            return true;
        }

        if (Vector3.Distance(inState1.position, inState2.position) >= DIST_CHECK)
        {
            return true;
        }
        if (inState1.rotation != inState2.rotation)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reverses PackRotation. Values from 360 to 511 fit in 9 bits and are clamped to 359. Example:
    /// 46090 gives (10, 90, 0).
    /// </summary>
    public static Vector3 UnpackRotation(int inRotation)
    {
        // Extract rotation into x(9), y(9), z(9)
        int x = Mathf.Clamp(inRotation & 0x1FF, 0, 359);
        int y = Mathf.Clamp((inRotation >> 9) & 0x1FF, 0, 359);
        int z = Mathf.Clamp((inRotation >> 18) & 0x1FF, 0, 359);

        return new Vector3(x, y, z);
    }
    /// <summary>
    /// Clamps each axis to 0..359 and truncates, so -10 becomes 0 and 45.7 becomes 45; 27 bits are
    /// used in all. Example: (10, 90, 0) gives 90*512 + 10 = 46090.
    /// </summary>
    public static int PackRotation(Vector3 inRotation)
    {
        // Pack (3) 9 bit's (rotation between 0-359) into a 32 bit field
        int x = (int)Mathf.Clamp(inRotation.x, 0, 359);
        int y = (int)Mathf.Clamp(inRotation.y, 0, 359);
        int z = (int)Mathf.Clamp(inRotation.z, 0, 359);

        return ((z << 18) + (y << 9) + x);
    }

    /// <summary>
    /// Scales by 100 and truncates toward zero: 1.239 gives 123 and -1.239 gives -123. The short
    /// range limits positions to about ±327.67.
    /// </summary>
    public static short PositionFloatToShort(float inFloat)
    {
        return (short)(inFloat * 100);
    }

    public static float PositionShortToFloat(short inShort)
    {
        return ((float)inShort) / 100;
    }
}
