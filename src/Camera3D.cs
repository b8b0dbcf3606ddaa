/// <summary>
/// Marks the level's 3D scene camera, so windows that take over the view (the jam cam) can switch
/// it off and on; the last one to wake is exposed statically.
/// </summary>
public partial class Camera3D : ManagedBehaviour
{
	public static Camera3D instance { get; private set; }

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}
}
