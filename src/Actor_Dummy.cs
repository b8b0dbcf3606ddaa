using UnityEngine;

/// <summary>
/// A test figure that wanders, acts, emotes and chats by itself once it is built.
/// </summary>
[RequireComponent(typeof(ActorMesh), typeof(Actor_Mover_World))]
[RequireComponent(typeof(Actor_Dummy_StateMachine))]
public class Actor_Dummy : ActorBase
{
	public Actor_Dummy()
	{
		parentGroup = ActorParentGroup.Avatar;
		usesActorUI = true;
	}

	protected override void Init()
	{
		Actor_Dummy_StateMachine stateMachine = GetComponent<Actor_Dummy_StateMachine>();
		stateMachine.avatar = this;
		stateMachine.Init();
	}
}
