using System;
using System.Collections.Generic;
using System.IO;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// Hands out the JSON documents of the game by key (a character's level data, "Configurations",
/// the ad configuration ...). A document is read at once from the local data: the copy saved under
/// the persistent data path when there is one, else the file shipped under Resources/DataServer.
/// A caller that gives a callback also gets the "server" answer for the key on a later frame, as
/// a remote request would arrive; this build has no remote server, so the answer is the same local
/// document, or an error when the key has no document. Answers are kept as the cached copy of the key.
/// </summary>
public class DataServerClient : SingletonComponent<DataServerClient>
{
	#region Private Variables

	private string m_ApplicationId = string.Empty;
	private string m_Language = string.Empty;

	// Last answer received for each key.
	private Dictionary<string, string> m_CachedData = new Dictionary<string, string>();

	// Requests waiting for their answer, with the callback to answer.
	private List<KeyValuePair<DataServerRequest, Action<DataServerRequest>>> m_PendingRequests = new List<KeyValuePair<DataServerRequest, Action<DataServerRequest>>>();

	#endregion // Private Variables


	#region Public Functions

	/// <summary>
	/// Sets the application (name and version) and the language the documents are asked for.
	/// <paramref name="onInitialized"/> is called once the client is ready.
	/// </summary>
	public void Initialize(string applicationId, string language, Action onInitialized)
	{
		m_ApplicationId = applicationId ?? string.Empty;
		m_Language = language ?? string.Empty;

		Debug.Log(string.Format("DataServerClient: serving local data for {0} ({1}).", m_ApplicationId, m_Language));

		if (onInitialized != null)
		{
			onInitialized();
		}
	}

	/// <summary>
	/// The document of <paramref name="key"/> as it is now (cached answer, else local data), or null when there is none.
	/// <paramref name="callback"/>, when given, receives the server answer for the key on a later frame.
	/// </summary>
	public JSONFile GetJSONFileForKey(string key, Action<DataServerRequest> callback)
	{
		JSONFile file = CachedJSONFileForKey(key);

		if (callback != null)
		{
			m_PendingRequests.Add(new KeyValuePair<DataServerRequest, Action<DataServerRequest>>(new DataServerRequest(key), callback));
		}

		return file;
	}

	/// <summary>
	/// The last answer received for <paramref name="key"/>, else its local data; null when there is none.
	/// </summary>
	public JSONFile CachedJSONFileForKey(string key)
	{
		string data = null;
		if (key != null && !m_CachedData.TryGetValue(key, out data))
		{
			data = ReadLocalData(key);
		}

		if (data == null)
		{
			return null;
		}

		JSONFile file = ScriptableObject.CreateInstance<JSONFile>();
		file.name = key;
		file.ParseFromString(data);
		return file;
	}

	#endregion // Public Functions


	#region SingletonComponent

	public override void Clear()
	{
		m_PendingRequests.Clear();
		base.Clear();
	}

	#endregion // SingletonComponent


	#region MonoBehaviour

	/// <summary>
	/// Answers the requests made before this frame.
	/// </summary>
	protected virtual void Update()
	{
		if (m_PendingRequests.Count == 0)
		{
			return;
		}

		List<KeyValuePair<DataServerRequest, Action<DataServerRequest>>> requests = new List<KeyValuePair<DataServerRequest, Action<DataServerRequest>>>(m_PendingRequests);
		m_PendingRequests.Clear();

		foreach (KeyValuePair<DataServerRequest, Action<DataServerRequest>> pair in requests)
		{
			DataServerRequest request = pair.Key;
			string data = ReadLocalData(request.Key);
			if (data != null)
			{
				m_CachedData[request.Key] = data;
				request.Succeed(data);
			}
			else
			{
				request.Fail(string.Format("No data for key \"{0}\".", request.Key));
			}

			try
			{
				pair.Value(request);
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("DataServerClient: callback for \"{0}\" failed: {1}", request.Key, e));
			}
		}
	}

	#endregion // MonoBehaviour


	#region Private Functions

	/// <summary>
	/// JSON text of the local document of <paramref name="key"/>, or null when there is none.
	/// </summary>
	private static string ReadLocalData(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		string path = JSONFile.DefaultPathWithKey(key);
		if (File.Exists(path))
		{
			return File.ReadAllText(path);
		}

		TextAsset asset = Resources.Load<TextAsset>(path);
		return asset != null ? asset.text : null;
	}

	#endregion // Private Functions
}
