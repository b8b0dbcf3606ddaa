/// <summary>
/// Where on an actor's mesh an accessory attaches; All stands for every point.
/// </summary>
public enum ActorMeshAccessoryAttachPoint
{
	Head,
	Face,
	Neck,
	Back,
	Tail,
	Feet,
	All
}
