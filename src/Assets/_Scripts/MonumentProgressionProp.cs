using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TelraTia.Extensions;
using TelraTia.CyteTec;

/// <summary>
/// Monument progression prop. Controls the mesh of a monument.
/// </summary>
public class MonumentProgressionProp : ProgressionProp
{
	private const string CONSTRUCTON_BERRYKIN_PERFAB = "Prefabs/Common/BerrykinConstructionFinal";

	private const string SHADER_NAME = "TelraTia/Clip Height Alpha";

	private const string WALK_IN = "WalkIn";

	private const string CONSTRUCTION_LOOP = "ConstructionLoop";

	private const string WALK_OUT = "WalkOut";

	private const float GOD_RAY_DISAPPEAR = 0.5f;

	#region Fields

	private Action<string> m_OnAnimationComplete;

	#region Monument
	[SerializeField, Header("Monument")]
	protected GameObject m_Monument; // Monument.

	[SerializeField, Header("Broken Down Monument")]
	protected GameObject m_BrokenDownMonument; // Broken down monument. Uses to hide monument.

	[SerializeField]
	protected bool m_BrokenDownMonumentHideImmediately; // Hide the broken down monument after monument appear.

	[SerializeField]
	protected bool m_BrokenDownMonumentHideAnimation;	// Play the broken down monument hide animation.
	#endregion

	[SerializeField, Range(0, 2)]
	protected int m_MonumentNumber; // Which monument is this? (0, 1, or 2)

	[SerializeField, Range(0f, 1f), Header("Monument Tween Valuess")]
	protected float m_StartRatio; // Monument mesh highest culling ratio.

	[SerializeField, Range(0f, 1f)]
	protected float m_EndRatio; //  Monument mesh lowest culling ratio.

	[SerializeField]
	protected float m_MonumentRevealTime = 3f;	// How long does it take for the monument to complete meshing?

	#region Construction Berrykin
	[SerializeField, Header("Construction Berrykins")]
	protected Vector3 m_ConstructionBerrykinsScale = Vector3.one; // The scale of construction berrykins. Uses for scale the berrykin prefab (3) to match the monument.

	[SerializeField]
	protected List<Vector3> m_ConstructionBerrykinsPositionOffsets = new List<Vector3>(); // Construction berrykin position offset. Uses for customize how many construction berrykins are spawned and where are they located.
	#endregion

	#region Ignored Visuals
	private Dictionary<Renderer, Material> m_OriginalMaterials = new Dictionary<Renderer, Material>(); // Cached the original material of each renderer.
	private List<Renderer> m_Renderers; // Cached all the renderers from the monument / broken down monument.

	[SerializeField, Header("Ignored Visuals")]
	protected List<Renderer> m_VisualsToIgnore; // Renderers that will be ignored when resizing monument/broken down monument using mesh culling.

	[SerializeField]
	protected bool m_DisableIgnoredVisualsInRevealSequence; // Disable ignored renderer in reveal sequence
	#endregion

	#region SFX
	[SerializeField, Header("SFX")]
	protected AudioClip m_OldMonumentSFX; // SFX to be played for old monument.

	[SerializeField]
	protected AudioClip m_NewMonumentSFX; // SFX to be played for new monument.
	#endregion

	#region VFX
	[SerializeField, Header("VFX")]
	protected GodRays m_GodRays; // God ray that appears after the monument has risen.

	[SerializeField]
	protected float m_GodRaysDuration = 2.8f; // How long does the god ray last?
	#endregion

	private GameObject m_ConstructionBerrykinsPrefab; // Construction berrykins prefab.

	private List<PelviMex> m_ConstructionAnimators = new List<PelviMex>(); // Cached all the construction berrykins PelviMex component to control their animation.

	private Timer m_Timer = new Timer(1.8f); // Timer for monument walk out.
	#endregion
	#region Properties
	public int Monumentindex { get { return m_MonumentNumber; } }
	#endregion

	#region MonoBehavior Functions and Overrides
	//Initialization.
	protected override void Awake()
	{
		if(m_Monument == null)
		{
			// Sets the object that is being mesh culled
			m_Monument = gameObject;
		}

		// God ray disabled on start up.
		DisableGodRays();

		if(m_BrokenDownMonument != null)
		{
			// Cache initial monument position as the monument will be always active.
			m_InitialPosition = m_Monument.transform.localPosition;
		}
		else
		{
			base.Awake();
		}

		// Timer for monument walk out.
		m_Timer.m_OnDone += OnConstructionDone;
	}

	//Per frame update.
	protected override void Update()
	{
		base.Update();

		if(!PauseManager.Instance.IsPaused)
		{
			// Timer for monument walk out
			m_Timer.Update();
		}
	}

	//Clean up.
	private void OnDestroy()
	{
		ResetMaterial();

		// Timer done.
		m_Timer.m_OnDone -= OnConstructionDone;
	}
	#endregion

	#region Override Functions
	/// <summary>
	/// Hide the monument.
	/// </summary>
	public override void Hide()
	{
		if(m_BrokenDownMonument != null)
		{
			// Move the monument out of view so it will be hidden.
			m_Monument.transform.localPosition = (m_InitialPosition + new Vector3(0f, (CameraManager.Instance.MainCamera.orthographicSize * 4f), 0f));
		}
		else
		{
			base.Hide();
		}
	}

	/// <summary>
	/// Shows the rewarded prop.
	/// </summary>
	/// <param name="delay">the time to delay before activating the prop (note: it does not work if delay is greater than 0 and immediate is true).</param>
	/// <param name="immediate">True for no animations.</param>
	/// <param name="sfx">Sound effect played when or after the prop has been revealed.</param>
	/// <param name="onDone">Callback action after the prop has been revealed.</param>
	public override void Reveal(float delay = 0f, bool immediate = false, AudioClip sfx = null, Action onDone = null)
	{
		if(m_BrokenDownMonument != null)
		{
			if(!m_BrokenDownMonumentHideAnimation || m_BrokenDownMonumentHideImmediately)
			{
				// Put the monument back to initial position.
				m_Monument.transform.localPosition = m_InitialPosition;
			}
		}
		else
		{
			transform.localPosition = m_InitialPosition;
		}

		m_OnDone = onDone;

		if(m_ConstructionBerrykinsPrefab == null)
		{
			// The resources construction berrykins is loaded at runtime to prevent loading all asserts regardless of the monument level.
			m_ConstructionBerrykinsPrefab = (GameObject)Resources.Load(CONSTRUCTON_BERRYKIN_PERFAB);
		}

		// To guarantee that mesh culiing has the correct bounds. The monument needed to be in normal view.
		m_Monument.transform.localScale = Vector3.one;

		if(!immediate)
		{
			if(m_BrokenDownMonument != null && m_BrokenDownMonumentHideImmediately)
			{
				// Hide instantly the broken down monument to increase the festivity.
				m_BrokenDownMonument.SetActive(false); 
			}

			if(m_BrokenDownMonument != null && m_BrokenDownMonumentHideAnimation)
			{
				// Cache all the renderer in broken down monument to perform the mesh culling.
				m_Renderers = new List<Renderer>(m_BrokenDownMonument.GetComponentsInChildren<Renderer>());
			}
			else
			{
				// Cache all the renderer in monument to perform the mesh culling.
				m_Renderers = new List<Renderer>(m_Monument.GetComponentsInChildren<Renderer>());
			}

			// Renderers that need to be ignored.
			m_Renderers = m_Renderers.Except(m_VisualsToIgnore).ToList();

			if(m_DisableIgnoredVisualsInRevealSequence)
			{
				// Disables the ignored visuals inorder to do our animation.
				for(int i = 0; i < m_VisualsToIgnore.Count; i++)
				{
					m_VisualsToIgnore[i].gameObject.SetActive(false);
				}
			}

			Shader shader = Shader.Find(SHADER_NAME);
			if (shader != null && m_Renderers.Count > 0)
			{
				if (m_ConstructionBerrykinsPositionOffsets.Count == 0)
				{
					// Spawn berrykins at offset zero.
					m_ConstructionBerrykinsPositionOffsets.Add(Vector3.zero);
				}

				// Spawn construction berrykins
				foreach (Vector3 offset in m_ConstructionBerrykinsPositionOffsets)
				{
					// Instantiate construction berrykins prefab and give it correct scale and position.
					GameObject constructionBerrykins = GameObject.Instantiate(m_ConstructionBerrykinsPrefab, transform.position + offset, m_ConstructionBerrykinsPrefab.transform.rotation) as GameObject;
					constructionBerrykins.transform.parent = transform.parent;
					constructionBerrykins.transform.localScale = m_ConstructionBerrykinsScale;

					PelviMex constructionAnimator = constructionBerrykins.GetComponentInChildren<PelviMex>();
					if (constructionAnimator != null)
					{
						// Cache the PelviMex of construction berrykins for walkout animation.
						m_ConstructionAnimators.Add(constructionAnimator);

						Hashtable args = new Hashtable();

						if (m_ConstructionAnimators.Count == 1)
						{
							m_OnAnimationComplete = OnAnimationLoopDone;
							args.Add(PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, m_OnAnimationComplete);
						}

						constructionAnimator.PlayAutomatically = false;
						constructionAnimator.Speed = 1.5f;
						constructionAnimator.Play(WALK_IN, args);
					}
					else
					{
						// There is no animator in the prefab. Destroy it.
						Destroy(constructionBerrykins);
					}
				}

				// Using the First Mesh Renderer's bounds to encapsulate rest of the bounds.
				Bounds bounds = m_Renderers[0].bounds;
				for (int i = 1; i < m_Renderers.Count; i++)
				{
					bounds.Encapsulate(m_Renderers[i].bounds);
				}

				m_OriginalMaterials = m_Renderers.ToDictionary(r => r, r => r.sharedMaterial);
				foreach (Renderer renderer in m_Renderers)
				{
					// Set the properties of the mesh renderer for the monument/broken down monument to be shader for clipping rendering.
					renderer.material.shader = shader;
					renderer.material.SetFloat("_PositionTop", bounds.max.y);
					renderer.material.SetFloat("_PositionBottom", bounds.min.y);
				}
					
				// Calculate height
				float totalHeight = bounds.max.y - bounds.min.y;

				float startOffset, endOffset, position;
				GameObject tweenTarget;
				if(m_BrokenDownMonument != null && m_BrokenDownMonumentHideAnimation)
				{
					// Calculate the value that needs to move down the broken down monument to match how much the monument will risen up.
					endOffset = (totalHeight * m_EndRatio);
					position = (transform.localPosition.y - endOffset);
					tweenTarget = m_BrokenDownMonument;

					// SPF for old broken down monument being reveal.
					AudioManager.Instance.PlaySFX(m_OldMonumentSFX);
				}
				else
				{
					// How much does the monument mesh need to be culled to match the starting position.
					startOffset = (totalHeight * (1f - m_StartRatio));
					endOffset = (totalHeight * (1f - m_EndRatio));
					position = (m_Monument.transform.localPosition.y - endOffset);
					m_Monument.transform.localPosition -= new Vector3(0f, startOffset, 0f);
					tweenTarget = m_Monument;

					// SPF for new monument being reveal.
					AudioManager.Instance.PlaySFX(m_NewMonumentSFX);
				}

				Hashtable moveToHash = new Hashtable();
				moveToHash.Add("islocal", true);
				moveToHash.Add("y", position);
				moveToHash.Add("time", m_MonumentRevealTime);
				moveToHash.Add("easetype", iTween.EaseType.easeInOutQuad);
				moveToHash.Add("oncomplete", "OnMonumentRisen");
				moveToHash.Add("oncompletetarget", gameObject);
					
				iTween.MoveTo(tweenTarget, moveToHash);
			}
			else
			{
				Debug.LogError("No Renderer Found");
			}
		}
		else
		{
			if(m_BrokenDownMonument != null)
			{
				m_BrokenDownMonument.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Closes the prop.
	/// </summary>
	protected override void OnRevealed()
	{
		if(m_EndRatio == 1)
		{
			// To remove the construction mesh after reaching 100%
			foreach(PelviMex constructionAnimator in m_ConstructionAnimators)
			{
				Destroy(constructionAnimator.gameObject);
			}

			if(m_GodRays != null)
			{
				// To ensure that God Ray will always start from scale zero.
				m_GodRays.gameObject.transform.localScale = (Vector3.zero);

				// Enable the gameobject attaching with GodRay monobehavior.
				m_GodRays.gameObject.SetActive(true);

				// God Ray scale up.
				Hashtable scaleHash = new Hashtable();
				scaleHash.Add("scale", Vector3.one);
				scaleHash.Add("time", 1f);
				iTween.ScaleTo(m_GodRays.gameObject, scaleHash);

				this.StartStoppableCoroutine(WaitForRayDuration(), true);
			}

			// Once Reveal is complete, Reset Material to fix bug.
			ResetMaterial();
		}

		base.OnRevealed();
	}

	//Resets the material of the cached renderers.
	private void ResetMaterial()
	{
		if(m_Renderers != null)
		{
			foreach(Renderer renderer in m_Renderers)
			{
				if(renderer.material != null)
				{
					Destroy(renderer.material);
					renderer.material = null;
					Material original;
					m_OriginalMaterials.TryGetValue(renderer, out original);
					renderer.sharedMaterial = original;
				}
			}
		}
	}
	#endregion

	#region Callbacks
	// When walk in/ construcution loop animation completed.
	protected void OnAnimationLoopDone(string animationName)
	{
		if(m_EndRatio < 1)
		{
			AnimationClip[] clip = new AnimationClip[1];
			clip[0] = (m_ConstructionAnimators[0].GetAnimationClip(CONSTRUCTION_LOOP, false));
			if(clip[0] != null) // Only set default animation if the clip is present. This is to avoid the error IndexOutOfRangeException when clip is null.
			{
				foreach(PelviMex animator in m_ConstructionAnimators)
				{
					animator.PlayAutomatically = true;
					animator.DefaultAnimations = clip;
					animator.Play(CONSTRUCTION_LOOP);
				}
			}
			else
			{
				OnMonumentRisen();
			}
		}
		else
		{
			for(int i = 0; i < m_ConstructionAnimators.Count; i++)
			{
				Hashtable args = new Hashtable();
				args.Add(PelviMex.eAnimationParameters.QUEUE, true);
				m_ConstructionAnimators[i].Play(WALK_OUT, args);
			}

			m_Timer.Start();
		}
	}

	protected void OnMonumentRisen()
	{
		if(m_EndRatio != 1 || m_ConstructionAnimators.Count == 0)
		{
			// Calls Reveal Complete.
			OnRevealed();
		}

		if(m_DisableIgnoredVisualsInRevealSequence)
		{
			// Re-enable the ignogied visual the renderer after the animation is done.
			for(int i = 0; i < m_VisualsToIgnore.Count; i++)
			{
				m_VisualsToIgnore[i].gameObject.SetActive(true);
			}
		}
	}

	private void OnConstructionDone()
	{
		for(int i = 0; i < m_ConstructionAnimators.Count; i++)
		{
			m_ConstructionAnimators[i].Speed = 1f;
		}

		OnRevealed();
	}

	/// <summary>
	/// Waits for ray duration.
	/// </summary>
	private IEnumerator WaitForRayDuration()
	{
		// Let God Ray play for 2.8 seconds.
		yield return new WaitForSeconds(m_GodRaysDuration);

		// Scale down the god ray.
		Hashtable scaleHash = new Hashtable();
		scaleHash.Add("scale", Vector3.zero);
		scaleHash.Add("time", GOD_RAY_DISAPPEAR);
		Action onComplete = DisableGodRays;
		scaleHash.Add("oncomplete", onComplete.Method.Name);
		scaleHash.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(m_GodRays.gameObject, scaleHash);
	}

	/// <summary>
	/// Disables the God Ray.
	/// </summary>
	private void DisableGodRays()
	{
		if(m_GodRays != null)
		{
			m_GodRays.gameObject.SetActive(false);
		}
	}
	#endregion
}
