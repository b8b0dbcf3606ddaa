/*
 * Works in the editor as well as in play. On enable it parses a replay text asset, then draws red
 * gizmo lines between consecutive recorded positions. The text is the form the run recorder saves:
 * samples separated by colons, each written as time,x,y,z in invariant culture.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

[ExecuteInEditMode]
public class PhantomBlastReplayLineDrawer : MonoBehaviour {
	
	public TextAsset replayFile;

	private List<PhantomBlastRunRecorder.PositionAtTime> _recording;
	
	
	private void OnEnable()
	{
		if (replayFile != null)
		{
			_recording = ParseRecordingString(replayFile.ToString());
		}
	}
	
	
	List<PhantomBlastRunRecorder.PositionAtTime> ParseRecordingString(string savedString)
	{
		List<PhantomBlastRunRecorder.PositionAtTime> pLog = new List<PhantomBlastRunRecorder.PositionAtTime>();
		
		string[] entries = savedString.Split(':');
		
		for (int i = 0; i < entries.Length; i++)
		{
			string[] values = entries[i].Split(',');
			// Each entry must hold four invariant-culture numbers, or float.Parse throws.
			pLog.Add(new PhantomBlastRunRecorder.PositionAtTime(float.Parse(values[0], CultureInfo.InvariantCulture.NumberFormat),float.Parse(values[1], CultureInfo.InvariantCulture.NumberFormat),float.Parse(values[2], CultureInfo.InvariantCulture.NumberFormat), float.Parse(values[3], CultureInfo.InvariantCulture.NumberFormat)));
		}
		return pLog;
	}


	void OnDrawGizmos()
	{
		if (_recording != null)
		{
			Gizmos.color = Color.red;
			// The Count-1 bound pairs each sample with the next, so a single sample draws nothing.
			for (int i = 0; i<_recording.Count-1; i++) 
			{
				Gizmos.DrawLine(new Vector3(_recording[i].xPos, _recording[i].yPos, _recording[i].zPos), new Vector3(_recording[i+1].xPos, _recording[i+1].yPos, _recording[i+1].zPos));
			}
		}
	}
}
