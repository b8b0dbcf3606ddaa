/// <summary>
/// Where the bundles come from: the project's files (editor only) or the network.
/// </summary>
public enum BundleManagerMode
{
	ProjectFile,
	Network
}
