using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One customer's order. It round-trips through a Hashtable holding a treat type string and an
/// ArrayList of food item strings.
/// </summary>
public class CustomerRequest
{
    public const string TREAT_TYPE_KEY = "Treat Type";
    public const string REQUESTS_KEY = "Requests";

    private eTreatType m_TreatType = eTreatType.NONE;

    private eFoodItemId[] m_Requests;

    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    /// <summary>
    /// Holds treat type and ordered food items.
    /// </summary>
    /// <param name="type">Treat type</param>
    /// <param name="requestItemSerialization">Food item serialization</param>
    /// <param name="validationDetails">Any additional details to log for the level in it's validation.</param>
    public CustomerRequest(eTreatType type, object requestItemSerialization, string validationDetails)
    {
        m_ValidationInfo.Clear();

        m_TreatType = type;

        Deserialize(requestItemSerialization, validationDetails);
    }

    /// <summary>
    /// Recreates treat type and ordered food item from given serialization.
    /// </summary>
    /// <param name="serialization"></param>
    public CustomerRequest(object serialization)
    {
        m_ValidationInfo.Clear();

        // Input that is not a Hashtable leaves TreatType NONE and RequestItems null, with no error
        // recorded.
        if (serialization is Hashtable)
        {
            Hashtable h = serialization as Hashtable;
            if (h.ContainsKey(TREAT_TYPE_KEY))
            {
                try
                {
                    // A failed string conversion is recorded as a validation error, and the treat
                    // type stays NONE.
                    m_TreatType = h[TREAT_TYPE_KEY].ToString();
                }
                catch (System.InvalidCastException e)
                {
                    m_ValidationInfo.AddError("Could not parse \"" + h[TREAT_TYPE_KEY].ToString() + "\" as eTreatType" +
                        "\nError msg: " + e.ToString());
                }
            }

            if (h.ContainsKey(REQUESTS_KEY))
            {
                // No extra details are passed, so errors read "CustomerRequest: ...".
                Deserialize(h[REQUESTS_KEY], string.Empty);
            }
        }
    }

    /// <summary>
    /// Treat type this request is for.
    /// (NONE means any)
    /// </summary>
    public eTreatType TreatType { get { return m_TreatType; } set { m_TreatType = value; } }

    /// <summary>
    /// Items requested
    /// </summary>
    public eFoodItemId[] RequestItems { get { return m_Requests; } set { m_Requests = value; } }

    public ValidationInfo ValidationInfo { get { return m_ValidationInfo; } }

    /// <summary>
    /// Serialize the current instance.
    /// </summary>
    /// <returns>Hashtable with the requests details.</returns>
    public object Serialize()
    {
        Hashtable serialization = new Hashtable();

        serialization.Add(TREAT_TYPE_KEY, m_TreatType.ToString());

        // Null requests omit the key entirely. Read back, RequestItems is null rather than empty.
        if (m_Requests != null)
        {
            ArrayList items = new ArrayList();
            for (int i = 0; i < m_Requests.Length; i++)
            {
                items.Add(m_Requests[i].ToString());
            }
            serialization.Add(REQUESTS_KEY, items);
        }

        return serialization;
    }

    // Attempt to deserialize the given data to an eFoodItemId
    void Deserialize(object serialization, string validationDetails)
    {
        // Input that is not an ArrayList leaves m_Requests as it was, which is null on a new
        // instance.
        if (serialization is ArrayList)
        {
            ArrayList items = serialization as ArrayList;
            List<eFoodItemId> foods = new List<eFoodItemId>();
            eFoodItemId type = eFoodItemId.NONE;
            for (int i = 0; i < items.Count; i++)
            {
                // Reset for each item. An invalid item is skipped with an error, so the result can
                // be shorter than the input.
                type = eFoodItemId.NONE;
                try
                {
                    type = items[i].ToString();
                    foods.Add(type);
                }
                catch (System.InvalidCastException e)
                {
                    m_ValidationInfo.AddError("CustomerRequest" + validationDetails + ": \"" + items[i].ToString() + "\" is not a valid eFoodItemId. " +
                        "\nError msg:" + e.ToString());
                }
                catch (System.Exception e)
                {
                    m_ValidationInfo.AddError("CustomerRequest" + validationDetails + ": Could not parse \"" + items[i].ToString() + "\" as eFoodItemId" +
                        "\nError msg: " + e.ToString());
                }
            }

            // Replaces any earlier array. An empty list gives an empty array, not null.
            m_Requests = foods.ToArray();
        }
    }
}
