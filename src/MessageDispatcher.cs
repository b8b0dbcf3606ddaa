/*
 * Routes messages by their string type to the handlers registered for it. Listeners sit in one
 * static map from type to handler list; SendMessage calls them in the order they were added and
 * drops handlers whose target Unity object has been destroyed. DataMessage carries one value,
 * DictionaryMessage named values built from key, value pairs.
 */
using System.Collections.Generic;

public interface IMessage
{
	string type { get; }
}

public delegate void MessageHandler(IMessage inMessage);

/// <summary>
/// A message that carries one value.
/// </summary>
public class DataMessage : IMessage
{
	public string type { get; private set; }
	public object data;

	public DataMessage(string inType, object inData)
	{
		type = inType;
		data = inData;
	}
}

/// <summary>
/// A message that carries named values, given as key, value, key, value...
/// </summary>
public class DictionaryMessage : IMessage
{
	public string type { get; private set; }
	private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

	public object this[string inKey]
	{
		// Throws for a key the message lacks; check ContainsKey first.
		get { return _values[inKey]; }
		set { _values[inKey] = value; }
	}

	public bool ContainsKey(string inKey)
	{
		return _values.ContainsKey(inKey);
	}

	public static DictionaryMessage Create(string inType, params object[] inKeyValues)
	{
		DictionaryMessage message = new DictionaryMessage();
		message.type = inType;
		// Reads two entries per step, so a trailing key without a value is dropped: ("a", 1, "b")
		// holds only a. A repeated key keeps its last value.
		for (int i = 0; i + 1 < inKeyValues.Length; i += 2)
		{
			message._values[(string)inKeyValues[i]] = inKeyValues[i + 1];
		}
		return message;
	}
}

/// <summary>
/// Hands messages to the listeners of their type.
/// </summary>
public static class MessageDispatcher
{
	private static readonly Dictionary<string, List<MessageHandler>> _listeners = new Dictionary<string, List<MessageHandler>>();

	public static void AddListener(string inType, MessageHandler inHandler)
	{
		List<MessageHandler> handlers;
		if (!_listeners.TryGetValue(inType, out handlers))
		{
			handlers = new List<MessageHandler>();
			_listeners[inType] = handlers;
		}
		// A handler added twice is called twice per message.
		handlers.Add(inHandler);
	}

	public static void RemoveListener(string inType, MessageHandler inHandler)
	{
		List<MessageHandler> handlers;
		if (_listeners.TryGetValue(inType, out handlers))
		{
			handlers.Remove(inHandler);
		}
	}

	public static void SendMessage(IMessage inMessage)
	{
		List<MessageHandler> handlers;
		if (_listeners.TryGetValue(inMessage.type, out handlers))
		{
			// Loops over a copy, so handlers may add or remove listeners, and dead handlers may be
			// removed here, without breaking the loop.
			foreach (MessageHandler handler in handlers.ToArray())
			{
				// A listener of a destroyed object (a manager that a core reset tore down) is dropped.
				if (handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null)
				{
					handlers.Remove(handler);
					continue;
				}
				handler(inMessage);
			}
		}
	}

	public static void SendMessage(string inType)
	{
		SendMessage(new DataMessage(inType, null));
	}

	public static void SendMessage(string inType, object inData)
	{
		SendMessage(new DataMessage(inType, inData));
	}

	public static void SendDictionaryMessage(string inType, params object[] inKeyValues)
	{
		SendMessage(DictionaryMessage.Create(inType, inKeyValues));
	}
}
