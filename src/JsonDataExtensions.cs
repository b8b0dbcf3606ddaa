using LitJson;

/// <summary>
/// Key look-up on a JSON object, which LitJson's JsonData only offers through its dictionary
/// interface.
/// </summary>
public static class JsonDataExtensions
{
	/// <summary>
	/// Whether the JSON object has the key; a value that is not an object has no keys.
	/// </summary>
	public static bool Contains(this JsonData inData, string inKey)
	{
		return inData.IsObject && inData.ContainsKey(inKey);
	}
}
