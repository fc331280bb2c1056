/*
 * Holds one customer entry's settings: its id, minimum hearts, delay, heart depletion time and an
 * optional request. An entry is either built directly or read from a Hashtable, and read problems
 * are collected as messages rather than thrown. Deserialize reads each key on its own, so one bad
 * value records an error and leaves only that field at its default. The ValidationInfo property
 * merges this entry's messages with its request's into a fresh object.
 */
using System.Collections;
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

public class CustomerData {
	private static STRING MAX_NUM_HEARTS_KEY = "MaxNumberOfHearts";
	private const INT DEFAULT_MAX_NUM_HEARTS = 3;

	private static STRING CUSTOMER_KEY = "Customer";
	private static STRING MIN_HEARTS_KEY = "Min Hearts";
	private static STRING HEART_DEPLETION_KEY = "Heart Depletion Time";
	private static STRING DELAY_KEY = "Delay";

	protected eCustomerId m_CustomerID;
	protected INT m_MinHearts;
	protected FLOAT m_Delay;
	protected FLOAT m_HeartDepletionTime;
	protected CustomerRequest m_Request;

	private ValidationInfo m_ValidationInfo = new ValidationInfo();

	/// <summary>
	/// Builds the entry from serialized data. validationDetails is added to every message so that
	/// an error can be traced back to its entry.
	/// </summary>
	public CustomerData(System.Object serialization, STRING validationDetails) {
		m_ValidationInfo.Clear();
		Deserialize(serialization, validationDetails);
	}

	/// <summary>
	/// Sets every field directly, with no checks, so m_ValidationInfo stays empty.
	/// </summary>
	public CustomerData(eCustomerId customerId, INT minHearts, FLOAT delay, FLOAT heartDepletionTime, CustomerRequest request) {
		m_CustomerID = customerId;
		m_MinHearts = minHearts;
		m_Delay = delay;
		m_HeartDepletionTime = heartDepletionTime;
		m_Request = request;
	}

	public eCustomerId CustomerId { get { return m_CustomerID; } }
	/// <summary>
	/// Reads the configuration on each access, passing 3 as the default value for the key.
	/// </summary>
	public static INT MaxNumHearts { get { return ConfigurationManager.Instance.GetIntValue(MAX_NUM_HEARTS_KEY, DEFAULT_MAX_NUM_HEARTS); } }
	public INT MinHearts { get { return m_MinHearts; } }
	public FLOAT HeartDepletionTime { get { return m_HeartDepletionTime; } }
	public FLOAT Delay { get { return m_Delay; } }
	public CustomerRequest Request { get { return m_Request; } }
	public ValidationInfo ValidationInfo {
		get {
			// Returns a new object on every read, so adding messages to the result never changes
			// what this entry has stored.
			ValidationInfo validationInfo = new ValidationInfo();
			validationInfo.Merge(m_ValidationInfo);
			if (m_Request != null) {
				validationInfo.Merge(m_Request.ValidationInfo);
			}
			return validationInfo;
		}
	}

	private void Deserialize(System.Object serialization, STRING validationDetails) {
		// Input that is not a Hashtable, including null, is ignored. No field is set and no error
		// is recorded.
		if(serialization is Hashtable) {
			Hashtable hashtable = serialization as Hashtable;
			if (hashtable.ContainsKey(CUSTOMER_KEY)) {
				try {
					// Any exception from the string-to-eCustomerId cast is caught and recorded,
					// and m_CustomerID then stays null.
					m_CustomerID = (eCustomerId) hashtable[CUSTOMER_KEY].ToString();
				}
				catch (System.Exception e) {
					m_ValidationInfo.AddError("CustomerData" + validationDetails + ": Could not parse " + hashtable[CUSTOMER_KEY].ToString() + " as eCustomerId. \nError msg: " + e.ToString());
				}
			}
			else {
				m_ValidationInfo.AddError(validationDetails + "No value for \"Customer\"");
			}
			
			// A missing key is not an error and leaves the field at 0. An unparsable value such as
			// "abc" makes TryParse return false and set m_MinHearts to 0, and an error is added.
			if (hashtable.ContainsKey(MIN_HEARTS_KEY) && !INT.TryParse(hashtable[MIN_HEARTS_KEY].ToString(), out m_MinHearts)) {
				m_ValidationInfo.AddError("CustomerData" + validationDetails + ": Could not parse value for \"Min Hearts\"");
			}

			if (hashtable.ContainsKey(HEART_DEPLETION_KEY) && !FLOAT.TryParse(hashtable[HEART_DEPLETION_KEY].ToString(), out m_HeartDepletionTime)) {
				m_ValidationInfo.AddError("CustomerData" + validationDetails + ": Could not parse value for \"Heart Depletion Time\"");
			}

			if (hashtable.ContainsKey(DELAY_KEY) && !FLOAT.TryParse(hashtable[DELAY_KEY].ToString(), out m_Delay)) {
				m_ValidationInfo.AddError("CustomerData" + validationDetails + ": Could not parse value for \"Delay\"");
			}

			// The request is built only when both keys are present. If either is absent, m_Request
			// stays null and no error is added.
			if (hashtable.Contains("Treat Type") && hashtable.ContainsKey("Requests")) {
				// The customer id is appended so that request errors name their customer. It is
				// null when the id failed to parse.
				STRING requestValidationDetails = validationDetails + ", customerId=" + (m_CustomerID != null ? (STRING)m_CustomerID : null);
				try {
					eTreatType treatType = (eTreatType)hashtable["Treat Type"].ToString();
					m_Request = new CustomerRequest(treatType, hashtable["Requests"], requestValidationDetails);
				}
				catch (System.Exception e) {
					m_ValidationInfo.AddError("CustomerRequest" + requestValidationDetails + " Could not parse \"" + hashtable["Treat Type"].ToString() + "\" as eTreatType\nError msg: " + e.ToString());
				}
			}
		}
	}
}
