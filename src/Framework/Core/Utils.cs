using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Platform helpers: version strings, files kept beside the app's data, device information and native popups.
/// Outside a device the native parts are written to the log.
/// </summary>
public static class Utils
{
	#region Constants

	private const string DEBUG_TAG = "Utils";
	private const float BYTES_PER_MEGABYTE = 1024f * 1024f;

	#endregion

	#region Version

	/// <summary>
	/// Text of the version label shown in the settings menu ("v" and the application version).
	/// </summary>
	public static string GetVersionLabelString()
	{
		return "v" + GetNativeApplicationShortVersion();
	}

	/// <summary>
	/// The application's short version string (e.g. "1.2.0").
	/// </summary>
	public static string GetNativeApplicationShortVersion()
	{
		return Application.version;
	}

	#endregion

	#region Files

	/// <summary>
	/// Root folder of the application's saved data.
	/// </summary>
	public static string PersistentDataPath()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Writes <paramref name="text"/> to the file <paramref name="fileName"/> of the local folder <paramref name="directory"/>
	/// (created if needed). Returns false when the file could not be written.
	/// </summary>
	public static bool CreateLocalFile(string directory, string fileName, string text)
	{
		try
		{
			string folder = GetLocalDirectory(directory);
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllText(Path.Combine(folder, fileName), text ?? string.Empty);
			return true;
		}
		catch (Exception exception)
		{
			Debudge.LogError(DEBUG_TAG, string.Format("Unable to write local file {0}/{1}: {2}", directory, fileName, exception.Message));
			return false;
		}
	}

	/// <summary>
	/// Text of the file <paramref name="fileName"/> of the local folder <paramref name="directory"/>, or an empty string when it does not exist.
	/// </summary>
	public static string RetrieveLocalFile(string directory, string fileName)
	{
		try
		{
			string path = Path.Combine(GetLocalDirectory(directory), fileName);
			return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
		}
		catch (Exception exception)
		{
			Debudge.LogError(DEBUG_TAG, string.Format("Unable to read local file {0}/{1}: {2}", directory, fileName, exception.Message));
			return string.Empty;
		}
	}

	#endregion

	#region Device

	/// <summary>
	/// Free space, in megabytes, on the drive that holds the application's data.
	/// </summary>
	public static float GetDeviceFreeSpace()
	{
		try
		{
			string root = Path.GetPathRoot(Path.GetFullPath(PersistentDataPath()));
			DriveInfo drive = new DriveInfo(root);
			return drive.AvailableFreeSpace / BYTES_PER_MEGABYTE;
		}
		catch (Exception)
		{
			return float.MaxValue;
		}
	}

	/// <summary>
	/// Name of the device.
	/// </summary>
	public static string GetDeviceName()
	{
		return Environment.MachineName;
	}

	#endregion

	#region Native UI

	/// <summary>
	/// Shows a native message box; without a native layer the message is logged.
	/// </summary>
	public static void ShowNativePopup(string title, string message, string confirmButton, string cancelButton = null, Action onConfirm = null)
	{
		Debug.Log(string.Format("[Popup] {0}: {1} [{2}]{3}", title, message, confirmButton,
			string.IsNullOrEmpty(cancelButton) ? string.Empty : " [" + cancelButton + "]"));

		if (onConfirm != null)
		{
			onConfirm();
		}
	}

	/// <summary>
	/// Shows or hides the native busy spinner; without a native layer the change is logged.
	/// </summary>
	public static void ShowSpinner(bool show)
	{
		Debug.Log(show ? "[Spinner] shown" : "[Spinner] hidden");
	}

	#endregion

	#region Private Methods

	private static string GetLocalDirectory(string directory)
	{
		return string.IsNullOrEmpty(directory) ? PersistentDataPath() : Path.Combine(PersistentDataPath(), directory);
	}

	#endregion
}
