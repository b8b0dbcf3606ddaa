/// <summary>
/// An entry of BundleManager's resource manifest.
/// </summary>
public class BundleManagerResourceManifestItem
{
}
