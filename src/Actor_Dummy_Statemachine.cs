/*
 * Drives a dummy avatar with the MonsterLove state machine, which calls a method named after a
 * state plus _Enter when that state is entered. Init enters Idle and starts a coroutine that gives
 * the avatar a random accessory on each of six attach points. Idle waits, then RandomAction either
 * moves on to RunToNewPoint or does an emote, action or chat line, and every path returns to Idle,
 * so the loop never ends.
 */
using MonsterLove.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Actor_Dummy_StateMachine : StateBehaviour
{
    /// <summary>
    /// Must be assigned before Init, since the accessory coroutine and the RandomAction and
    /// RunToNewPoint states all use it.
    /// </summary>
    public Actor_Dummy avatar;	

    public void Init()
    {
        Initialize<DummyAIState>();

        ChangeState(DummyAIState.Idle);

        // Runs on GCR.instance rather than on this component, alongside the state coroutines.
        GCR.instance.StartCoroutine(AttachAccessories());
    }

    IEnumerator AttachAccessories()
    {
        List<ActorMeshAccessoryAttachPoint> attachPoints = new List<ActorMeshAccessoryAttachPoint>()
        {
            ActorMeshAccessoryAttachPoint.Face,
            ActorMeshAccessoryAttachPoint.Feet,
            ActorMeshAccessoryAttachPoint.Back,
            ActorMeshAccessoryAttachPoint.Head,
            ActorMeshAccessoryAttachPoint.Neck,
            ActorMeshAccessoryAttachPoint.Tail
        };

        for (int i = 0; i < attachPoints.Count; i++)
        {
            ActorMeshAttachedAccessory nAccessory = null;

            //retrieve a random accessory
            AvatarAccessoryInfo accessoryInfo = new AvatarAccessoryInfo();

            accessoryInfo.def = AvatarAccessoryChartData.GetRandomDefWithAttachPoint(attachPoints[i]);
            AvatarAccessoryDef accDef = (AvatarAccessoryDef)accessoryInfo.def;
            // The index is drawn over colors but used on colorDefIDs, so each def needs at least
            // as many colorDefIDs entries as colors, each with four IDs.
            int colorIndex = UnityEngine.Random.Range(0, accDef.colors.Count);
            accessoryInfo.color1DefID = accDef.colorDefIDs[colorIndex][0];
            accessoryInfo.color2DefID = accDef.colorDefIDs[colorIndex][1];
            accessoryInfo.color3DefID = accDef.colorDefIDs[colorIndex][2];
            accessoryInfo.color4DefID = accDef.colorDefIDs[colorIndex][3];

            //attach the random accessory for testing purpose
            yield return GCR.instance.StartCoroutine(avatar.Mesh.AttachAccessoryWithInfo(accessoryInfo, (ActorMeshAttachedAccessory nAttachedAcc) =>
            {
                nAccessory = nAttachedAcc;
            }, false));

            //randomize the color
            if (nAccessory != null)
            {
                // nAccessory is set by the attach callback and stays null if it never runs, in
                // which case this step is skipped; the color is drawn again from the attached def,
                // apart from colorIndex above.
                nAccessory.SetColorFromIndex(UnityEngine.Random.Range(0, nAccessory.def.colors.Count));
            }
        }

        // Refreshed once, after all six attach points are handled.
        avatar.Mesh.UpdateAttachedAccessoriesForCurrentMesh();
    }

    IEnumerator Idle_Enter()
    {
        // Integer Range excludes its maximum, so the wait is 3, 4 or 5 seconds.
        var waitSec = UnityEngine.Random.Range(3, 6);
        yield return new UnityEngine.WaitForSeconds(waitSec);
        ChangeState(DummyAIState.RandomAction);
    }

    void RandomAction_Enter()
    {
        // Draws 0 to 3, one value per case, so each behaviour is equally likely.
        int randVar = UnityEngine.Random.Range(0, 4);
        switch(randVar)
        {
            case 0:
                ChangeState(DummyAIState.RunToNewPoint);
                break;
            case 1:
                avatar.Emote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetRandomDef(), 0);
                ChangeState(DummyAIState.Idle);
                break;
            case 2:
                avatar.PlayerAction(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetRandomDef());
                ChangeState(DummyAIState.Idle);
                break;
            case 3:
                // Each entry is a localization key whose string holds phrases split by '|'. The
                // code picks one key and then one phrase, so the list must not be empty.
                List<string> allEntries = ListChartData.GetListWithDefID("2927");
                string randomEntry = allEntries[UnityEngine.Random.Range(0, allEntries.Count)];
                string[] randomPhraseList = LocalizationChartData.GetString(randomEntry).Split('|');
                string randomPhrase = randomPhraseList[UnityEngine.Random.Range(0, randomPhraseList.Length)];

                avatar.Chat(randomPhrase, ChatSeverity.None);
                ChangeState(DummyAIState.Idle);
                break;
        }
    }


    IEnumerator RunToNewPoint_Enter()
    {
        var startingPos = this.transform.position;
        // For example, from (10, 0, 10), draws of -2 and 4 give (8, 0, 14), at the same height.
        var randomPos = new UnityEngine.Vector3(UnityEngine.Random.Range(-5.0f, 5.0f) + startingPos.x, startingPos.y, UnityEngine.Random.Range(-5.0f, 5.0f) + startingPos.z);
        
        //make sure in nav mesh
        UnityEngine.NavMeshHit hit;
        UnityEngine.NavMesh.SamplePosition(randomPos, out hit, 50, 1);
        randomPos = hit.position;

        avatar.NavigateToPos(randomPos);

        // Gives the mover time to start, because a speed check made at once would see near zero
        // and send the avatar straight back to Idle.
        yield return new UnityEngine.WaitForSeconds(0.5f);

        while (avatar.Mover.VelocityMagnitude > 0.2f)
        {
            yield return null;
        }

        ChangeState(DummyAIState.Idle);
    }
    
    
    enum DummyAIState
    {
        Idle, RunToNewPoint, RandomAction
    }
}
