using UnityEngine;

/// <summary>
/// A pet: an actor built from a PetInfo that, once it has an owner, follows that owner about.
/// </summary>
[RequireComponent(typeof(ActorMesh), typeof(Actor_Mover_World))]
[RequireComponent(typeof(Actor_Pet_StateMachine))]
public class Actor_Pet : ActorBase
{
	private ActorBase _ownerActor;

	public Actor_Pet()
	{
		parentGroup = ActorParentGroup.Pet;
	}

	/// <summary>
	/// The actor the pet belongs to; giving the pet an owner starts its behaviour.
	/// </summary>
	public ActorBase OwnerActor
	{
		get { return _ownerActor; }
		set
		{
			_ownerActor = value;
			if (_ownerActor != null)
			{
				GetComponent<Actor_Pet_StateMachine>().Init();
			}
		}
	}
}
