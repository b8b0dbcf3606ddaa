/// <summary>
/// What moves an actor: its own walking in the world, or something else (a transition, a slide, a
/// ride, a look change) that walking must not fight.
/// </summary>
public enum ActorMoverState
{
	MoveInWorld,
	WorldEnterTransition,
	WorldExitTransition,
	Slide,
	ParentedToAnimatedTransform,
	Switch
}

/// <summary>
/// Which movement animations an actor uses on the current ground: walk only, run only, or walk
/// then run as it speeds up.
/// </summary>
public enum ActorMoverRunType
{
	Walk,
	Run,
	WalkAndRun
}

/// <summary>
/// How a remote actor is paced along the path it is sent: Normal eases over the whole route like
/// the local player; Network paces each segment by its length.
/// </summary>
public enum ActorMoverNavType
{
	Normal,
	Network
}
