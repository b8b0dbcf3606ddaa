/*
 * Replays a recorded run as a ghost. CreateAnimation builds a legacy clip whose curves move this
 * object's local position through the logged samples, plus an event that ends the replay.
 * StartReplay spawns a rigidbody from a prefab, links it to this object's SpringJoint so it trails
 * the animated anchor, and plays the clip. The spawned body's renderer stays hidden for its first
 * 0.2 seconds. Finishing the replay or destroying the component destroys that body.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class PhantomBlastReplayGhost : ManagedBehaviour 
{
	public Animation replayAnim;
	public Rigidbody ghostBodyPrefab;

	private Vector3 _lastPos;
	private Vector3 _curPos;

	private Rigidbody _ghostBody;
	
	
	public void CreateAnimation(List<PhantomBlastRunRecorder.PositionAtTime> positionLog)
	{
		replayAnim = GetComponent<Animation>();
		
		AnimationCurve xCurve = new AnimationCurve();
		AnimationCurve yCurve = new AnimationCurve();
		AnimationCurve zCurve = new AnimationCurve();

		for(int i = 0; i<positionLog.Count; i++) 
		{
			xCurve.AddKey(positionLog[i].time, positionLog[i].xPos);
			yCurve.AddKey(positionLog[i].time, positionLog[i].yPos);
			zCurve.AddKey(positionLog[i].time, positionLog[i].zPos);
		}
		
		AnimationClip newAnimationClip = new AnimationClip();
		newAnimationClip.legacy = true;
		// The empty path targets this object's own Transform.
		newAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);
		newAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);
		newAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);

		//Add Animation Finished AnimationEvent
		AnimationEvent oFinishAnimationEvent = new AnimationEvent();
		oFinishAnimationEvent.functionName = "OnReplayFinished";
		// positionLog needs at least two entries. The event fires at the second-to-last sample
		// time, so the final segment is not played.
		float[] times = { positionLog[positionLog.Count-2].time }; 	//-2 so it doesnt go too close to the kinematic ball
		oFinishAnimationEvent.time = Mathf.Max(times);
		newAnimationClip.AddEvent(oFinishAnimationEvent);
		
		replayAnim.AddClip(newAnimationClip, "RunReplay");
	}
	
	public void StartReplay()
	{	
		_ghostBody = Instantiate(ghostBodyPrefab) as Rigidbody;
		_ghostBody.transform.position = transform.position;

		GetComponent<SpringJoint>().connectedBody = _ghostBody;

		replayAnim.Play("RunReplay");

		GCR.instance.StartCoroutine(DelayGhostRenderer());

	}


	IEnumerator DelayGhostRenderer()
	{
		MeshRenderer mRend = _ghostBody.GetComponent<MeshRenderer>();
		mRend.enabled = false;
		yield return new WaitForSeconds(0.2f);
		mRend.enabled = true;
	}

	public void OnReplayFinished()
	{
		Dbg.Log("Replay has finished");
		if (_ghostBody != null)
		{
			Destroy(_ghostBody.gameObject);
		}

		// Deactivates itself; the recorder's StartRun reactivates it before replaying.
		gameObject.SetActive(false);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (_ghostBody != null)
		{
			Destroy(_ghostBody.gameObject);
		}
	}
}
