using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flag planted beside a closed chest, showing how many stars are needed to open it.
/// </summary>
public class ChestFlag : MonoBehaviour
{
	#region Consts

	private const float SHOW_TIME		= 0.4f;
	private const float HIDE_TIME		= 0.25f;
	private const string POSITION_KEY	= "FlagPosition";

	#endregion // Consts

	#region Member Variables

	[SerializeField]
	protected TextMesh m_CountText = null;

	#endregion // Member Variables

	#region Public

	/// <summary>
	/// Shows the flag, popping it in unless immediate.
	/// </summary>
	public virtual void Show(bool immediate = false)
	{
		iTween.Stop(gameObject);
		gameObject.SetActive(true);

		if (immediate)
		{
			transform.localScale = Vector3.one;
			return;
		}

		transform.localScale = Vector3.zero;

		Hashtable args = new Hashtable();
		args.Add("scale", Vector3.one);
		args.Add("time", SHOW_TIME);
		args.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(gameObject, args);
	}

	/// <summary>
	/// Hides the flag, shrinking it away unless immediate.
	/// </summary>
	public virtual void Hide(bool immediate = false)
	{
		iTween.Stop(gameObject);

		if (immediate || !gameObject.activeInHierarchy)
		{
			OnHidden();
			return;
		}

		Hashtable args = new Hashtable();
		args.Add("scale", Vector3.zero);
		args.Add("time", HIDE_TIME);
		args.Add("easetype", iTween.EaseType.easeInQuad);
		args.Add("oncomplete", new Action(OnHidden).Method.Name);
		args.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(gameObject, args);
	}

	/// <summary>
	/// Sets the number of stars shown on the flag.
	/// </summary>
	public void SetCount(int count)
	{
		if (m_CountText == null)
		{
			m_CountText = GetComponentInChildren<TextMesh>(true);
		}

		if (m_CountText != null)
		{
			m_CountText.text = count.ToString();
		}
	}

	public virtual void Serialize(Hashtable hashtable)
	{
		if (hashtable == null)
		{
			return;
		}

		Vector3 position = transform.localPosition;
		hashtable.Add(POSITION_KEY, new ArrayList { position.x, position.y, position.z });
	}

	public virtual void Deserialize(Hashtable hashtable)
	{
		if (hashtable == null)
		{
			return;
		}

		ArrayList position = hashtable[POSITION_KEY] as ArrayList;
		if (position != null && position.Count >= 3)
		{
			transform.localPosition = new Vector3(Convert.ToSingle(position[0]), Convert.ToSingle(position[1]), Convert.ToSingle(position[2]));
		}
	}

	#endregion // Public

	#region Private

	private void OnHidden()
	{
		transform.localScale = Vector3.one;
		gameObject.SetActive(false);
	}

	#endregion // Private
}
