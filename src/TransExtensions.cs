using UnityEngine;

/// <summary>
/// Extension methods on Transform for the models the game shows.
/// </summary>
public static partial class TransExtensions
{
	/// <summary>
	/// Gives every renderer under inTransform its own copies of its materials, so colouring one
	/// model does not colour the others that share the materials.
	/// </summary>
	public static void SplitAllMaterials(this Transform inTransform)
	{
		foreach (Renderer renderer in inTransform.GetComponentsInChildren<Renderer>(true))
		{
			Material[] materials = renderer.sharedMaterials;
			Material[] copies = new Material[materials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				copies[i] = materials[i] == null ? null : new Material(materials[i]);
			}
			renderer.sharedMaterials = copies;
		}
	}

	/// <summary>
	/// Shows or hides every particle effect under inTransform, itself included, so a preview model
	/// stands still without its effects.
	/// </summary>
	public static void SetActiveFXRecursively(this Transform inTransform, bool inActive)
	{
		foreach (ParticleSystem fx in inTransform.GetComponentsInChildren<ParticleSystem>(true))
		{
			fx.gameObject.SetActive(inActive);
		}
	}
}
