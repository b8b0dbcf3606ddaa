/*
 * Records the player ball's position during a run and turns finished runs into replay ghosts.
 * StartRun restarts each kept ghost and begins a fresh log. MUpdate samples the ball every
 * sampleInterval seconds, compresses the log once it passes maxLogs, and cancels the recording if
 * it still does not fit. OnLevelRestarted turns the finished log into a ghost, and ClearReplays
 * destroys them all. Compression drops the middle point of near-straight triples but adds points
 * where the ball stops or starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Globalization;

public class PhantomBlastRunRecorder : ManagedBehaviour 
{
	public Transform playerBall;
	public float sampleInterval = 0.1f;
	public bool SaveReplayTextFile;
	public bool compressRecording = true;
	[Tooltip("Higher Compression Factor = More Lossy Animation")]
	public float compressionFactor = 1f;
	[Tooltip("-1 for no maximum")]
	public int maxLogs = 1000;
	public PhantomBlastReplayGhost ghostPrefab;
	public int maxReplaysPerLevel = 10;
	public string FileName = "PhantomBlastRecording";

	private bool _runStarted; 
	private List<PositionAtTime> _positionLog;
	private List<PhantomBlastReplayGhost> _replayGhosts = new List<PhantomBlastReplayGhost>();
	private float _sampleTimer;
	private float _runTimer;
	private bool _recordingCanceled;



	/// <summary>
	/// Hides every playing ghost, then turns the finished run's log into a new ghost, when it holds
	/// the two samples that a ghost needs. Once more than maxReplaysPerLevel are kept, the oldest is
	/// dropped from the list.
	/// </summary>
	public void OnLevelRestarted()
	{
		for (int i = 0; i<_replayGhosts.Count; i++)
		{
			if (_replayGhosts[i] != null)
			{
				_replayGhosts[i].replayAnim.Stop();
				_replayGhosts[i].OnReplayFinished();
			}
		}

		if (_positionLog != null && _positionLog.Count >= 2)
		{
			PhantomBlastReplayGhost replayGhost = Instantiate(ghostPrefab) as PhantomBlastReplayGhost;
			if (compressRecording)
			{
				// Compression runs before saving, so any text file holds the reduced log.
				CompressRecording(ref _positionLog);
			}
			SaveRecording(_positionLog);
			replayGhost.CreateAnimation(_positionLog);
			replayGhost.gameObject.SetActive(false);
			_replayGhosts.Add(replayGhost);
			if (_replayGhosts.Count > maxReplaysPerLevel)
			{
				// Only the list entry is removed; the ghost's GameObject is not destroyed here.
				_replayGhosts.RemoveAt(0);
			}
		}
		
	}

	public void ClearReplays()
	{
		for (int i = 0; i<_replayGhosts.Count; i++)
		{
			if (_replayGhosts[i] != null)
			{
				Destroy(_replayGhosts[i].gameObject);
			}
		}

		if (_replayGhosts != null)
		{
			_replayGhosts.Clear();
		}
		if (_positionLog != null)
		{
			_positionLog.Clear();
		}
	}

	public void StartRun()
	{
		for (int i = 0; i<_replayGhosts.Count; i++)
		{
			// Each kept ghost is reactivated, since finishing its replay deactivated it.
			_replayGhosts[i].gameObject.SetActive(true);
			_replayGhosts[i].StartReplay();
		}
		_sampleTimer = 0f;
		_runTimer = 0f;
		// Each run begins a new log, even if a cancelled recording set the old one to null.
		_positionLog = new List<PositionAtTime>();
		_recordingCanceled = false;
		_runStarted = true;
	}
	
	public override void MUpdate ()
	{
		base.MUpdate();
		if (_runStarted && !_recordingCanceled) 
		{
			_runTimer += Time.deltaTime;
			_sampleTimer += Time.deltaTime;
			
			if (_sampleTimer >= sampleInterval)
			{
				Dbg.Log("LOGGING BALL POSITION");
				// The timer resets to zero rather than subtracting the interval. With 0.1 s
				// intervals and 0.033 s frames, samples land about every 0.132 s.
				_sampleTimer = 0;
				
				_positionLog.Add(new PositionAtTime(_runTimer, playerBall.position));
				
				// With the default 1000, the 1001st sample triggers a save and then compression in
				// place. A value of -1 turns the limit off.
				if (maxLogs != -1 && _positionLog.Count > maxLogs)
				{
					SaveRecording(_positionLog);
					CompressRecording(ref _positionLog);

					if (_positionLog.Count > maxLogs)			//if still too big have to delete the recording
					{
						Dbg.Log("Recording could not be compressed below " + maxLogs + ". Recording Canceled!!!" );
						_recordingCanceled = true;
						// A null log also stops OnLevelRestarted from building a ghost for this
						// run.
						_positionLog = null;
					}
				}
			}
		}
	}


	/// <summary>
	/// Walks over triples A, B, C. When their triangle area is below compressionFactor divided by
	/// the A-to-C time span, B is removed and i is tested again with the new neighbour. Longer
	/// spans therefore allow less area.
	/// </summary>
	void CompressRecording(ref List<PositionAtTime> pLog)
	{
		int removedFrames = 0;
		float STOP_DISTANCE = 0.15f;

		bool compressTest = false;
		bool stopFound = false;
		bool startFound = false;
		for (int i = 0; i<pLog.Count-2; i++) 
		{
			Vector3 ptA = new Vector3(pLog[i].xPos, pLog[i].yPos, pLog[i].zPos);
			Vector3 ptB = new Vector3(pLog[i+1].xPos, pLog[i+1].yPos, pLog[i+1].zPos);
			Vector3 ptC = new Vector3(pLog[i+2].xPos, pLog[i+2].yPos, pLog[i+2].zPos);

			// Example: with factor 1 and samples 0.1 s apart, the span is 0.2 s and the area limit
			// is 5.
			compressTest = CalcArea(ptA, ptB, ptC) < compressionFactor / (pLog[i+2].time - pLog[i].time);

			stopFound = false;
			startFound = false;

			if (compressTest) 
			{	
				float distAB = Vector3.Distance(ptA, ptB);
				float distBC = Vector3.Distance(ptB, ptC);

				// A stop is a step over STOP_DISTANCE followed by one under it, and a start is the
				// reverse. Such triples are never thinned.
				stopFound = distAB > STOP_DISTANCE && distBC < STOP_DISTANCE;
				startFound = distAB < STOP_DISTANCE && distBC > STOP_DISTANCE;
			}
			

			if (compressTest && !startFound && !stopFound)			//if traingle area is small enough - remove the middle point
			{
				pLog.RemoveAt(i+1);
				removedFrames++;
				i--;
			}

			else if (stopFound)										//if stop detected - insert an extra point
			{
				Dbg.Log ("COMPRESSION: Stop Detected");
				// On a stop, a copy of B is inserted half an interval after it, so the ghost holds
				// still there. i++ skips past the inserted point.
				pLog.Insert(i+2, new PositionAtTime(pLog[i+1].time + (sampleInterval / 2f), ptB));
				// Insertions count as negative, so removedFrames is the net change.
				removedFrames--;
				i++;
			}

			else if (startFound)
			{	
				Dbg.Log ("COMPRESSION: Start Detected");
				// On a start, a copy of B is inserted half an interval before B, so the ghost
				// waits until the move begins.
				pLog.Insert(i+1, new PositionAtTime(pLog[i+1].time - (sampleInterval / 2f), ptB));
				removedFrames--;
				i++;
			}
		}

		// Adding removedFrames back gives the log's length before compression, which the
		// percentage is taken of.
		float perc = (float)removedFrames / (float)(pLog.Count+removedFrames) * 100f;
		Dbg.Log ("Recording Compressed: Removed " + removedFrames + " frames (" + perc + "%)!!!");
	}


	float CalcArea(Vector3 a, Vector3 b, Vector3 c)
	{
		// Half the cross product's length is the triangle's area, so collinear points give zero.
		Vector3 direction = Vector3.Cross(a - b, c - b);

		float area = Vector3.Magnitude(direction) / 2.0f;
		return area;
	}


	/// <summary>
	/// The string is always built, but it is written only when SaveReplayTextFile is set. The path
	/// is relative to the working directory and overwrites any earlier file with that name.
	/// </summary>
	void SaveRecording(List<PositionAtTime> pLog)
	{
		StringBuilder recordingString = new StringBuilder();
		
		for (int i = 0; i<pLog.Count; i++)
		{
			if (i != 0){
				recordingString.Append(":");
			}
			// Each sample is time,x,y,z joined by colons, in invariant culture so decimals use a
			// dot, which the line drawer's parser reads back.
			recordingString.Append(pLog[i].time.ToString(CultureInfo.InvariantCulture) + "," + pLog[i].xPos.ToString(CultureInfo.InvariantCulture) + "," + pLog[i].yPos.ToString(CultureInfo.InvariantCulture) + "," + pLog[i].zPos.ToString(CultureInfo.InvariantCulture));
		}
		
		if (SaveReplayTextFile)
		{
			File.WriteAllText("Assets/Minigames/Games/PhantomBlast/Recordings/" + FileName + ".txt", recordingString.ToString());
		}
	}
	
	List<PositionAtTime> PraseRecordingString(string savedString)
	{
		List<PositionAtTime> pLog = new List<PositionAtTime>();

		string[] entries = savedString.Split(':');
		
		for (int i = 0; i < entries.Length; i++)
		{
			string[] values = entries[i].Split(',');
			pLog.Add(new PositionAtTime(float.Parse(values[0], CultureInfo.InvariantCulture.NumberFormat),float.Parse(values[1], CultureInfo.InvariantCulture.NumberFormat),float.Parse(values[2], CultureInfo.InvariantCulture.NumberFormat), float.Parse(values[3], CultureInfo.InvariantCulture.NumberFormat)));
		}
		return pLog;
	}



	/// <summary>
	/// One sample: elapsed run time in seconds plus the ball's world position, stored as separate
	/// floats.
	/// </summary>
	public struct PositionAtTime
	{
		public float time;
		public float xPos;
		public float yPos;
		public float zPos;
		public PositionAtTime(float time, Vector3 position)
		{
			this.time = time;
			xPos = position.x;
			yPos = position.y;
			zPos = position.z;
		}
		public PositionAtTime(float time, float xPos, float yPos, float zPos)
		{
			this.time = time;
			this.xPos = xPos;
			this.yPos = yPos;
			this.zPos = zPos;
		}
	}
}
