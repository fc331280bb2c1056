/*
 * Reads a wave of customers from a Hashtable: a maximum customer count, a wave id and an ArrayList
 * of customer entries, each read as a CustomerData. ValidationInfo holds error, warning and log
 * messages in three lists. At each level, from wave to customer to request, the ValidationInfo
 * property merges the level's own messages with its children's into a fresh object, so every
 * message rolls up when the wave's info is read. Print sends the messages to the Unity log, and
 * GetFormattedMessageList wraps them in rich-text colour tags under a header.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

public class CustomerWave {
	private static STRING WAVE_ID_KEY = "Wave ID";
	private static STRING MAX_CUSTOMERS_KEY = "Max Customers";
	private static STRING CUSTOMER_KEY = "Customers";

	private INT m_MaxCustomers;
	private CustomerData[] m_Customers;
	/// <summary>
	/// This value stays as the id when the data has no "Wave ID" key, and it then shows up in the
	/// customers' validation details.
	/// </summary>
	private STRING m_WaveId = "None";

	private ValidationInfo m_ValidationInfo = new ValidationInfo();

	/// <summary>
	/// Clears the messages before reading, so only errors from this read are held.
	/// </summary>
	public CustomerWave(System.Object serialization, STRING validationDetails) {
		m_ValidationInfo.Clear();
		Deserialize(serialization, validationDetails);
	}

	public CustomerWave(STRING waveId, INT maxCustomers, CustomerData[] customers) {
		m_WaveId = waveId;
		m_MaxCustomers = maxCustomers;
		m_Customers = customers;
	}

	public INT MaxCustomers {
		get { return m_MaxCustomers; }
		set { m_MaxCustomers = value; }
	}

	public CustomerData[] Customers {
		get { return m_Customers; }
		set { m_Customers = value; }
	}

	/// <summary>
	/// Builds a fresh object each time, in order: the wave's own messages, then each customer's
	/// merged messages in array order.
	/// </summary>
	public ValidationInfo ValidationInfo {
		get {
			ValidationInfo validationInfo = new ValidationInfo();
			validationInfo.Merge(m_ValidationInfo);
			if (m_Customers != null) {
				for (INT i = 0; i < m_Customers.Length; ++i) {
					validationInfo.Merge(m_Customers[i].ValidationInfo);
				}
			}
			return validationInfo;
		}
	}

	private void Deserialize(System.Object serialization, STRING validationDetails) {
		if(serialization is Hashtable) {
			Hashtable hashtable = serialization as Hashtable;
			// A missing key leaves the value at 0 without an error. A value that cannot be parsed
			// also becomes 0, and an error is recorded.
			if (hashtable.ContainsKey(MAX_CUSTOMERS_KEY) && !INT.TryParse(hashtable[MAX_CUSTOMERS_KEY].ToString(), out m_MaxCustomers)) {
				m_ValidationInfo.AddError("CustomerWave" + validationDetails + ": Could not parse value for \"Max Customers\"");
			}

			// The wave id is read before the customers so that their validation details carry it.
			if (hashtable.ContainsKey(WAVE_ID_KEY)) {
				m_WaveId = hashtable[WAVE_ID_KEY].ToString();
			}

			// Customers must be an ArrayList. Any other type, or a missing key, leaves m_Customers
			// null without an error. For a list of 4 entries, the array has length 4, and each
			// entry gets validationDetails + ", waveId = " + the wave id.
			if(hashtable.ContainsKey(CUSTOMER_KEY) && hashtable[CUSTOMER_KEY] is ArrayList) {
				ArrayList customerList = hashtable[CUSTOMER_KEY] as ArrayList;
				m_Customers = new CustomerData[customerList.Count];
				STRING customerValidationDetails = validationDetails + ", waveId = " + m_WaveId;
				for(INT i = 0; i < customerList.Count; i++) {
					m_Customers[i] = new CustomerData(customerList[i], customerValidationDetails);
				}
			}
		}
	}
}

/// <summary>
/// Collects error, warning and log messages in separate lists, keeping the order in which they were
/// added.
/// </summary>
public class ValidationInfo {
	private const STRING ERROR_MSG_FORMAT = "<color=red>{0}</color>";
	private const STRING WARNING_MSG_FORMAT = "<color=yellow>{0}</color>";
	private const STRING LOG_MSG_FORMAT = "<color=white>{0}</color>";

	private List<STRING> m_ErrorMessages = new List<STRING>();
	private List<STRING> m_WarningMessages = new List<STRING>();
	private List<STRING> m_LogMessages = new List<STRING>();

	public ValidationInfo() { }

	/// <summary>
	/// Read-only wrappers over the live lists. Callers cannot add through them, but they still see
	/// messages added later.
	/// </summary>
	public IList<STRING> ErrorMessages { get { return m_ErrorMessages.AsReadOnly(); } }
	public IList<STRING> WarningMessages { get { return m_WarningMessages.AsReadOnly(); } }
	public IList<STRING> LogMessages { get { return m_LogMessages.AsReadOnly(); } }

	public void Clear() {
		m_ErrorMessages.Clear();
		m_WarningMessages.Clear();
		m_LogMessages.Clear();
	}

	public void AddError(STRING message) {
		m_ErrorMessages.Add(message);
	}
	public void AddWarning(STRING message) {
		m_WarningMessages.Add(message);
	}
	public void AddLogMessage(STRING message) {
		m_LogMessages.Add(message);
	}

	/// <summary>
	/// Appends the other object's messages level by level, after this object's own messages. A null
	/// argument is ignored.
	/// </summary>
	public void Merge(ValidationInfo validationInfo) {
		if (validationInfo == null) { return; }

		foreach (STRING message in validationInfo.ErrorMessages) {
			AddError(message);
		}
		foreach (STRING message in validationInfo.WarningMessages) {
			AddWarning(message);
		}
		foreach (STRING message in validationInfo.LogMessages) {
			AddLogMessage(message);
		}
	}

	/// <summary>
	/// Logs all errors first, then the warnings, then the log messages.
	/// </summary>
	public void Print() {
		foreach (STRING value in m_ErrorMessages) {
			Debug.LogError(value);
		}
		foreach (STRING value in m_WarningMessages) {
			Debug.LogWarning(value);
		}
		foreach (STRING value in m_LogMessages) {
			Debug.Log(value);
		}
	}

	/// <summary>
	/// The header is always the first entry. A single error "x" gives ["==== VALIDATION INFO ====",
	/// "&lt;color=red&gt;x&lt;/color&gt;"], followed by warnings in yellow and log messages in
	/// white.
	/// </summary>
	public List<STRING> GetFormattedMessageList() {
		List<STRING> formattedMessages = new List<STRING>();
		formattedMessages.Add("==== VALIDATION INFO ====");
		for (INT i = 0; i < m_ErrorMessages.Count; i++) {
			formattedMessages.Add(string.Format(ERROR_MSG_FORMAT, m_ErrorMessages[i]));
		}
		for (INT i = 0; i < m_WarningMessages.Count; i++) {
			formattedMessages.Add(string.Format(WARNING_MSG_FORMAT, m_WarningMessages[i]));
		}
		for (INT i = 0; i < m_LogMessages.Count; i++) {
			formattedMessages.Add(string.Format(LOG_MSG_FORMAT, m_LogMessages[i]));
		}
		return formattedMessages;
	}
}
