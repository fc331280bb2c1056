using UnityEngine;

/// <summary>
/// Boot hook of the native (low latency) audio layer, called once by the launcher after the settings are loaded.
/// The game's sounds themselves go through <see cref="AudioManager"/>, which owns the audio channels.
/// </summary>
public static class NativeAudio
{
	private static bool m_IsInitialized = false;

	/// <summary>
	/// Initializes the native audio layer once: makes sure the audio channels exist.
	/// </summary>
	public static void Init()
	{
		if (m_IsInitialized)
		{
			return;
		}

		if (AudioManager.IsInstanceNull)
		{
			AudioManager.Instance.Initialize();
		}

		m_IsInitialized = true;
		Debug.Log("NativeAudio: initialized");
	}
}
