/*
 * Sets up a character by finding or loading its PelviMex animator, then dressing it with one color
 * variant and one prop per body category, and plays its celebration clip on request. Initialize
 * discovers the animator once, and on that first success it groups "Toggle_" renderers by color
 * key and collects and hides "Prop_" objects; these collections persist across later calls. Each
 * Initialize call then hides every prop, shows one color group and activates the props the prop
 * definition hands out. Animation requests go through PlayAnimation, which does nothing while no
 * animator exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.CyteTec;

/// <summary>
/// Handles customization and animation of the character.
/// </summary>
public class Toasty : MonoBehaviour
{
	private const string CELEBRATE_ANIMATION = "PAYOFF";
	private const string HEAD_ANCHOR_PARENT = "Anchor_Head";
	private const string FACE_ANCHOR_PARENT = "Anchor_Fade";
	private const string NECK_ANCHOR_PARENT = "Anchor_Neck";
	private const string BODY_ANCHOR_PARENT = "Anchor_Body";
	private const string PROP_IDENTIFIER = "Prop_";
	private const string CHILD_IDENTIFIER = "_child";
	private const string PROP_FORMAT = "Prop_{0}";
	private const string PROP_NO_ACCESSORY = "NoAccessory";
	private const string TOGGLE_IDENTIFIER = "Toggle_";
	#region Inspector Variables

	[SerializeField]
	protected CustomerPropDefinition m_PropDefinition;

	#pragma warning disable 0649
	[SerializeField]
	protected ResourceAssetLoader.Loader m_Loader;
	#pragma warning restore 0649

	#endregion

	protected PelviMex m_Animator;
	private System.Action<string> m_OnCelebrationAnimationComplete;
	private List<GameObject> m_Props = new List<GameObject>();
	 
	private Dictionary<string, List<GameObject>> m_ColorSwapRenderers = new Dictionary<string, List<GameObject>>();

	/// <summary>
	/// Initialize the instance.
	/// </summary>
	public void Initialize()
	{

		// Discovery runs only while no animator is held, so repeated calls reuse the collected
		// props and renderers; a failed load leaves it null and the next call retries.
		if(m_Animator == null)
		{
			m_Animator = GetComponentInChildren<PelviMex>();
			if (m_Animator == null)
			{
				LoadCustomerAnimation();
			}
			if(m_Animator != null)
			{
				SetRendererLists();
				FindAnchors();		
			} 
		}
		// Props from a previous call are hidden first, so only the newly chosen set stays visible.
		TurnOffProps();
		SetColor();
		// The definition is initialized before GetNextProp is asked for one name per category, in
		// head, face, neck, body order.
		m_PropDefinition.Initialize();
		List<string> newProps = new List<string>();
		newProps.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.HEAD));
		newProps.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.FACE));
		newProps.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.NECK));
		newProps.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.BODY));		
		SetProps(newProps);
	}

	/// <summary>
	/// Plays the celebration animation.
	/// </summary>
	/// <param name="onCorrectTreatAnimationComplete">On correct treat animation complete.</param>
	public void PlayCelebrationAnimation(System.Action<string> onCorrectTreatAnimationComplete)
	{
		// With no animator PlayAnimation does nothing, so this callback is never invoked.
		m_OnCelebrationAnimationComplete = onCorrectTreatAnimationComplete;

		Hashtable parameters = new Hashtable();
		parameters.Add(PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, m_OnCelebrationAnimationComplete);
		PlayAnimation(CELEBRATE_ANIMATION, parameters);
	}


	/// <summary>
	/// Loads the customer animation.
	/// </summary>
	protected virtual void LoadCustomerAnimation()
	{
		if (m_Loader.m_AssetPathList.Count > 0)
		{
			// Only the first entry's key is loaded, synchronously, as a child of this object; if
			// it lacks a PelviMex the asset is destroyed and the animator stays null.
			string key = m_Loader.m_AssetPathList[0].key;

			GameObject asset = m_Loader.LoadAndAssignAssetAsChildren(key, transform, sync:true);
			if(asset != null)
			{
				m_Animator = asset.GetComponent<PelviMex>();
				if (m_Animator == null)
				{
					Debug.LogError("Could not find PelviMex component on GameObject " + asset.name + ", deleting.");
					Destroy(asset);
				}
			}
		}
	}

	private void PlayAnimation(string animationName, Hashtable parameters = null)
	{
		if (m_Animator != null)
		{
			if (parameters == null)
			{
				parameters = new Hashtable();
			}
			// Hashtable.Add throws on an existing key, so callers must not pass these crossfade
			// keys themselves; the zero duration makes the switch immediate.
			parameters.Add(PelviMex.eAnimationParameters.CROSSFADE, true);
			parameters.Add(PelviMex.eAnimationParameters.CROSSFADE_DURATION, 0f);
			m_Animator.Play(animationName, parameters);
		}
	}

	/// <summary>
	/// Finds the anchors.
	/// </summary>
	private void FindAnchors()
	{
		// Passing true includes inactive objects and this object itself; matches are hidden so
		// nothing shows until SetProps enables it.
		Transform[] transforms = GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			if(transforms[i].name.Contains(PROP_IDENTIFIER) && !transforms[i].name.Contains(CHILD_IDENTIFIER))
			{
				m_Props.Add(transforms[i].gameObject);
				transforms[i].gameObject.SetActive(false);
			}
		}
	}

	private void SetRendererLists()
	{
		Renderer[] renderers = m_Animator.GetComponentsInChildren<Renderer>(true);
		string colorKey = null;
		foreach(Renderer renderer in renderers)
		{
			if(renderer.name.Contains(TOGGLE_IDENTIFIER))
			{
				// The key is the text between the prefix and the next underscore, e.g.
				// "Toggle_Red_01" gives Substring(7, 10 - 7) = "Red"; a name with no later
				// underscore gives a negative length and Substring throws.
				colorKey = renderer.name.Substring(TOGGLE_IDENTIFIER.Length, renderer.name.IndexOf('_', TOGGLE_IDENTIFIER.Length) - TOGGLE_IDENTIFIER.Length);				
				if(!m_ColorSwapRenderers.ContainsKey(colorKey))
				{
					m_ColorSwapRenderers.Add(colorKey,new List<GameObject>());					
				}
				m_ColorSwapRenderers[colorKey].Add(renderer.gameObject);
			}
		}
	}

	private void SetColor()
	{
		if(m_ColorSwapRenderers.Keys.Count > 0)
		{
			List<string> colorArray = new List<string>(m_ColorSwapRenderers.Keys);
			// The first key in the dictionary's enumeration order is shown, and every renderer in
			// the other groups is deactivated.
			string colorKey = colorArray[0];
			bool active = false;
			foreach (string key in m_ColorSwapRenderers.Keys)
			{
				active = colorKey == key;
				for (int i = 0; i < m_ColorSwapRenderers[key].Count; i++)
				{
					m_ColorSwapRenderers[key][i].SetActive(active);
				}
			}
		}
	}

	private void SetProps(List<string> props)
	{
		bool found = false;
		string propName = string.Empty;
		for(int i = 0; i < props.Count;i++)
		{
			found = false;
			if(props[i] != PROP_NO_ACCESSORY)
			{
				// E.g. "Hat" becomes "Prop_Hat"; every prop with exactly that name is enabled, and
				// the error is logged only when none match.
				propName = string.Format(PROP_FORMAT, props[i]);
				for (int j = 0; j < m_Props.Count; j++)
				{
					if (m_Props[j].name == propName)
					{
						m_Props[j].SetActive(true);
						found = true;
					}
				}

				if (!found)
				{
					Debug.LogError("Could not find prop " + props[i] + ".");
				}
			}
		}
	}

	private void TurnOffProps()
	{
		foreach(GameObject prop in m_Props)
		{
			prop.SetActive(false);
		}
	}
}
