using UnityEngine;

/// <summary>
/// An accessory worn by an actor: sits on the accessory's model under the actor and remembers
/// which inventory item and def it shows, where it is worn and the object its set shows.
/// </summary>
public class ActorMeshAttachedAccessory : MonoBehaviour
{
	public AvatarAccessoryInfo info;
	public AvatarAccessoryDef def;
	public ActorMeshAccessoryAttachPoint attachPoint;

	/// <summary>
	/// The part of the model shown only while the accessory's set is active; null when it has none.
	/// </summary>
	public GameObject setAttachment;

	/// <summary>
	/// Takes the def's colour row inIndex as the item's four colours and tints the model with them.
	/// </summary>
	public void SetColorFromIndex(int inIndex)
	{
		if (inIndex < 0 || inIndex >= def.colorDefIDs.Count || def.colorDefIDs[inIndex].Count < 4)
		{
			return;
		}
		info.color1DefID = def.colorDefIDs[inIndex][0];
		info.color2DefID = def.colorDefIDs[inIndex][1];
		info.color3DefID = def.colorDefIDs[inIndex][2];
		info.color4DefID = def.colorDefIDs[inIndex][3];
		ApplyColors();
	}

	/// <summary>
	/// Tints the model's materials with the item's four colours (_Color1 to _Color4).
	/// </summary>
	public void ApplyColors()
	{
		string[] colorDefIDs = { info.color1DefID, info.color2DefID, info.color3DefID, info.color4DefID };
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			for (int i = 0; i < colorDefIDs.Length; i++)
			{
				ColorDef colorDef = string.IsNullOrEmpty(colorDefIDs[i]) ? null : ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(colorDefIDs[i], true);
				if (colorDef != null)
				{
					renderer.material.SetColor("_Color" + (i + 1), colorDef.primaryColor);
				}
			}
		}
	}
}
