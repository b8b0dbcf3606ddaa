/*
 * Drives a scripted companion character that starts hidden at zero scale. Appear reveals it with a
 * particle, a sound and a spawn animation. DoChat makes it speak through its actor's chat bubble
 * and plays a sound, and WalkToPosition sends it to a point. Otherwise it turns each frame to face
 * the local player avatar. MStart caches the actor and mover components that every later call
 * uses, so it must run first. Walking turns facing off, while DoChat sets facing from its
 * argument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class Peck : ManagedBehaviour {

    private ActorBase avatar;
    private Actor_Mover_World mover;

    private ParticleSystem appearParticle;

    private float turnSpeed = 4;

    private bool lookAtPlayer = true;

    public override void MStart()
    {
        base.MStart();

        avatar = GetComponent<ActorBase>();
        mover = GetComponent<Actor_Mover_World>();

        // The particle is found by scene object name, so an object with exactly that name must
        // exist when MStart runs.
        appearParticle = GameObject.Find("AJFX_PeckAppear").GetComponent<ParticleSystem>();

        // Runs on the GCR instance rather than on this object; it waits for the actor UI before
        // styling the bubble.
        GCR.instance.StartCoroutine(SetChatBubbleProperties());
        Hide();
    }

    public override void MUpdate()
    {
        base.MUpdate();
        if (lookAtPlayer)
            DoFacePlayer();
    }

    private void Hide()
    {
        transform.localScale = Vector3.zero;
    }

    public void Appear()
    {
        StartCoroutine(AppearSequence());
    }

    IEnumerator AppearSequence()
    {
        if (SingletonManagerBase<AnalyticsManager>.instance != null)
        {
            AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("22074", true);
            SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def);
        }

        // Places the effect a quarter unit left of and two units above the character before
        // playing it.
        appearParticle.transform.position = new Vector3(transform.position.x - 0.25f, transform.position.y + 2, transform.position.z);

        appearParticle.Play();
        // The two half-second waits space out the particle, the sound and the scale-up that
        // finally makes the character visible.
        yield return new WaitForSeconds(0.5f);
        
        SingletonManagerBase<AudioManager>.instance.PlaySound("19708");

        yield return new WaitForSeconds(0.5f);

        transform.localScale = Vector3.one;
        avatar.Mesh.PlayAnim("Spawn", false);
    }

    public RuntimeAudioObject DoChat( string messageDefID, string audioDefID, bool lookAtPlayer = true )
    {                
        avatar.actorUI.ShowChatBubble( LocalizationChartData.GetString(messageDefID), "Peck", UI_Actor.ChatBubbleType.Bubble );

        TogglePlayerLookat(lookAtPlayer);

        return SingletonManagerBase<AudioManager>.instance.PlaySound( audioDefID );
    }

    public void WalkToPosition(Vector3 targetPos) 
    {
        mover.ForceWalk = true;
        mover.NavigateToPos(targetPos);
        TogglePlayerLookat(false);
    }

    public void TogglePlayerLookat( bool lookAt )
    {
        lookAtPlayer = lookAt;
    }

    public bool IsMoving()
    {
        if( mover.HasNavigationQueue() == true )
            return true;
        else
            return false;
    }

    void DoFacePlayer()
    {
        if( Avatar_Local.instance != null )
        {
            Vector3 direction = Avatar_Local.instance.transform.position - transform.position;

            // Zeroing the vertical part keeps the turn around the up axis, so height differences
            // never tilt the character.
            direction.y = 0.0f;

            // Slerping by turnSpeed * deltaTime eases toward the player instead of snapping,
            // covering about 0.067 of the remaining angle per frame at 60 fps.
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                Quaternion.LookRotation( direction ),
                turnSpeed * Time.deltaTime 
            );
        }
    }


    IEnumerator SetChatBubbleProperties()
    {
        // Polls once per frame until the actor's UI has been assigned, since the styling below
        // needs its labels and texture.
        while (avatar.actorUI == null)
        {
            yield return null;
        }

        avatar.actorUI.DisableNameBar();

        avatar.actorUI.labelChatBubbleUsername.text = "Peck";
        avatar.actorUI.labelChatBubbleUsername.color = SharedUtils.SetColor(255, 255, 255, 255);
        avatar.actorUI.textureChatBubble.color = SharedUtils.SetColor(243, 153, 253, 255);
        avatar.actorUI.labelChatBubble.color = SharedUtils.SetColor(255, 255, 255, 255);

        avatar.actorUI.transform.GetChild(0).GetComponent<UIPanel>().depth += 1; // changes drawing depth of chat bubble so it is in front of all actors

    }

}
