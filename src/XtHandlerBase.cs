using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component on the NetworkManager's GameObject that reads some of the server's extension
/// messages. Every incoming message is handed to every handler's OnXtResponse; HandleMessage
/// switches on the command in inData[0] and ignores the commands that are not its own.
/// </summary>
/// <remarks>
/// While QueueIncomingMessages is true (by default, while a level loads) messages are held and
/// handed on in their order once it turns false, so they never reach a level that is half built;
/// a level's loading ends with them handed on ("LevelLoaded"), before its own code goes on.
/// </remarks>
public class XtHandlerBase : MonoBehaviour
{
	private readonly Queue<string[]> _queuedMessages = new Queue<string[]>();
	private bool _releasing;

	/// <summary>
	/// Whether incoming messages are held for now rather than handled.
	/// </summary>
	public virtual bool QueueIncomingMessages
	{
		get { return LevelManager.IsLoading; }
	}

	public void OnXtResponse(string[] inData)
	{
		if (QueueIncomingMessages || _queuedMessages.Count > 0)
		{
			_queuedMessages.Enqueue(inData);
			if (!_releasing)
			{
				_releasing = true;
				MessageDispatcher.AddListener("LevelLoaded", OnLevelLoaded);
				StartCoroutine(ReleaseQueuedMessages());
			}
		}
		else
		{
			HandleMessage(inData);
		}
	}

	/// <summary>
	/// Waits until messages may be handled, then hands on the held ones in order.
	/// </summary>
	private IEnumerator ReleaseQueuedMessages()
	{
		while (QueueIncomingMessages)
		{
			yield return null;
		}
		Release();
	}

	private void OnLevelLoaded(IMessage inMessage)
	{
		if (!QueueIncomingMessages)
		{
			Release();
		}
	}

	private void Release()
	{
		MessageDispatcher.RemoveListener("LevelLoaded", OnLevelLoaded);
		while (_queuedMessages.Count > 0)
		{
			HandleMessage(_queuedMessages.Dequeue());
		}
		_releasing = false;
	}

	public virtual void HandleMessage(string[] inData)
	{
	}
}
