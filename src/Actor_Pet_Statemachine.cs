/*
 * Runs a pet's AI through the MonsterLove state machine, with one state enum per PetAIMode.
 * Methods named after a state plus _Enter run on entry, and those ending in _Update run each frame
 * while the state is active. Init picks the enum for _aiMode, enters that mode's idle state
 * through SetState, and starts a coroutine that attaches one fixed accessory. SetState refuses to
 * act unless the pet has both its Actor_Pet component and an owner. In FollowOwner mode the pet
 * cycles from Idle to Follow or WanderAroundOwner, depending on how fast the owner moves, and back
 * to Idle.
 */
using MonsterLove.StateMachine;
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public class Actor_Pet_StateMachine : StateBehaviour
{
    /// <summary>
    /// Read only by Init, where it decides which state enum is initialised.
    /// </summary>
    public PetAIMode _aiMode;

    Actor_Pet _actor;
    private Actor_Pet Actor
    {
        get
        {
            // Looked up on first use and cached. While the component is missing, each access
            // repeats the lookup and logs the error again.
            if (_actor == null)
            {
                _actor = gameObject.GetComponent<Actor_Pet>();
                if (_actor == null)
                {
                    UnityEngine.Debug.LogError("Pet " + gameObject.name + " state machine cannot find Actor_Pet");
                }
            }
            return _actor;
        }
    }


    [Serializable]
    public enum PetAIMode
    {
        Sit,
        FollowOwner,
        DenToys
    }

    public void Init()
    {
        switch (_aiMode)
        {
            case PetAIMode.Sit:
                {
                    Initialize<PetAIStateSit>();
                    SetState<PetAIStateSit>(PetAIStateSit.Sit_Idle);
                    break;
                }

            case PetAIMode.FollowOwner:
                {
                    Initialize<PetAIStateFollowOwner>();
                    SetState<PetAIStateFollowOwner>(PetAIStateFollowOwner.FollowOwner_Idle);
                    break;
                }

            case PetAIMode.DenToys:
                {
                    Initialize<PetAIStateDenToys>();
                    SetState<PetAIStateDenToys>(PetAIStateDenToys.DenToys_Idle);
                    break;
                }
        }

        GCR.instance.StartCoroutine(AttachTestAccessories());
    }

    /// <summary>
    /// Every state change here goes through this method. If the actor or its owner is missing, it
    /// logs and leaves the state unchanged, so a failure during Init leaves the machine without a
    /// state.
    /// </summary>
    public void SetState<T>(T inState) where T : struct, IConvertible
    {
        if (Actor == null)
        {
            UnityEngine.Debug.LogError("Pet " + gameObject.name + " failed to set state " + inState + " due to missing actor");
            return;
        }

        if (Actor.OwnerActor == null)
        {
            UnityEngine.Debug.LogError("Pet " + gameObject.name + " failed to set state " + inState + " due to missing owner");
            return;
        }

        // Boxes the enum value into System.Enum, the form ChangeState accepts.
        var enumObj = inState as System.Enum;
        ChangeState(enumObj);
    }
    

    IEnumerator AttachTestAccessories()
    {
        ActorMeshAttachedAccessory nAccessory = null;

        //retrieve the pet hat accessory
        AvatarAccessoryInfo accessoryInfo = new AvatarAccessoryInfo();

        accessoryInfo.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("27920", true);
        AvatarAccessoryDef accDef = (AvatarAccessoryDef)accessoryInfo.def;
        // colorDefIDs must have an entry for every index of colors, and each entry must hold four
        // IDs.
        int colorIndex = UnityEngine.Random.Range(0, accDef.colors.Count);
        accessoryInfo.color1DefID = accDef.colorDefIDs[colorIndex][0];
        accessoryInfo.color2DefID = accDef.colorDefIDs[colorIndex][1];
        accessoryInfo.color3DefID = accDef.colorDefIDs[colorIndex][2];
        accessoryInfo.color4DefID = accDef.colorDefIDs[colorIndex][3];

        //attach the accessory for testing purpose
        yield return GCR.instance.StartCoroutine(Actor.Mesh.AttachAccessoryWithInfo(accessoryInfo, (ActorMeshAttachedAccessory nAttachedAcc) =>
        {
            nAccessory = nAttachedAcc;
        }, false));

        //randomize the color
        if (nAccessory != null)
        {
            nAccessory.SetColorFromIndex(UnityEngine.Random.Range(0, nAccessory.def.colors.Count));
        }

        Actor.Mesh.UpdateAttachedAccessoriesForCurrentMesh();
    }

    IEnumerator Sit_Idle_Enter()
    {
        // Ends at once without a transition, so a sitting pet stays in Sit_Idle.
        yield break;
    }

    IEnumerator FollowOwner_Idle_Enter()
    {
        // Integer Range excludes its maximum, so the wait is 3, 4 or 5 seconds.
        var waitSec = UnityEngine.Random.Range(3, 6);
        yield return new UnityEngine.WaitForSeconds(waitSec);

        // Follow starts when the owner's speed is 0.1 or more but ends below 0.3. An owner moving
        // at 0.2 therefore enters Follow, which drops back to Idle on its first update.
        if (Actor.OwnerActor.Mover.VelocityMagnitude >= 0.1f)
        {
            SetState<PetAIStateFollowOwner>(PetAIStateFollowOwner.FollowOwner_Follow);
        }
        else
        {
            SetState<PetAIStateFollowOwner>(PetAIStateFollowOwner.FollowOwner_WanderAroundOwner);
        }

    }

    /// <summary>
    /// Targets a point within 2 units of the owner, snapped to the navmesh within 50 units. The
    /// state returns to Idle at once, and the pet walks there during Idle's wait.
    /// </summary>
    void FollowOwner_WanderAroundOwner_Enter()
    {
        var startingPos = Actor.OwnerActor.gameObject.transform.position;
        var randomPos = new UnityEngine.Vector3(UnityEngine.Random.Range(-2.0f, 2.0f) + startingPos.x, startingPos.y, UnityEngine.Random.Range(-2.0f, 2.0f) + startingPos.z);

        //make sure in nav mesh
        UnityEngine.NavMeshHit hit;
        UnityEngine.NavMesh.SamplePosition(randomPos, out hit, 50, 1);
        randomPos = hit.position;

        Actor.NavigateToPos(randomPos);

        SetState<PetAIStateFollowOwner>(PetAIStateFollowOwner.FollowOwner_Idle);
    }

    /// <summary>
    /// Runs every frame while following, aiming at a new random point within 1 unit of the owner
    /// each time.
    /// </summary>
    void FollowOwner_Follow_Update()
    {
        var startingPos = Actor.OwnerActor.gameObject.transform.position;
        var randomPos = new UnityEngine.Vector3(UnityEngine.Random.Range(-1.0f, 1.0f) + startingPos.x, startingPos.y, UnityEngine.Random.Range(-1.0f, 1.0f) + startingPos.z);

        //make sure in nav mesh
        UnityEngine.NavMeshHit hit;
        UnityEngine.NavMesh.SamplePosition(randomPos, out hit, 50, 1);
        randomPos = hit.position;

        Actor.NavigateToPos(randomPos);

        // Leaving Follow is checked after navigating, so the last frame still sends one move
        // order.
        if (Actor.OwnerActor.Mover.VelocityMagnitude < 0.3f)
        {
            SetState<PetAIStateFollowOwner>(PetAIStateFollowOwner.FollowOwner_Idle);
        }
    }


#pragma warning disable 414 //never used warnings
    public enum PetAIStateSit
    {
        Sit_Idle
    }

    /// <summary>
    /// Each member name is the prefix of its handler methods, as FollowOwner_Idle is for
    /// FollowOwner_Idle_Enter.
    /// </summary>
    public enum PetAIStateFollowOwner
    {
        FollowOwner_Idle,
        FollowOwner_Follow,
        FollowOwner_WanderAroundOwner
    }

    public enum PetAIStateDenToys
    {
        DenToys_Idle,
        DenToys_FindToy,
        DenToys_RunToToy,
        DenToys_PlayWithToy
    }
}
