/*
 * Runs a submap state in which a plane crosses the screen when the last completed level has an
 * undelivered supply-drop reward for another character. OnBegin asks TriggerSupplyDrop for such a
 * reward and ends the state at once if there is none; otherwise a camera zoom leads to
 * FlyOverSequence, which hides the UI, plays a jingle and shows the letterbox. The flight then
 * runs as a chain of iTween callbacks: FlyIn to the path midpoint, OnFlownIn, FlyOut to the end
 * anchor, OnFlyOverDone and OnSequenceDone. Subclasses hook into the chain by overriding its
 * virtual steps.
 */
using System.Collections;
using TelraTia.CyteTec;
using UnityEngine;

public class SubMapFlyoverState : SubMapState
{
	protected const string PLANE_ANIMATION_PATH = "Animations/Flyover/PlaneAnimation/Prefab/PlaneAnimation";

	/// <summary>
	/// Passed to iTween as a speed, so flight time depends on anchor distance: anchors 1000 units
	/// apart give 500 units per half, one second each.
	/// </summary>
	protected const float FLY_SPEED = 500f;
	/// <summary>
	/// Fraction of the anchor path where the flight is split into its two legs.
	/// </summary>
	protected const float FLY_PATH_DROP_RATIO = 0.5f;
	protected const float FLY_DEPTH = -90f;

	[SerializeField]
	[Header("Animations")]
	protected Transform m_PlaneStartAnchor;

	[SerializeField]
	protected Transform m_PlaneEndAnchor;

	protected PelviMex m_PlaneAnimator;

	protected SupplyDropRewardInfo m_CurrentSupplyDrop;

	private AudioClip m_Jingle;

	protected override void Awake()
	{
		base.Awake();

		// Both anchors are pushed to FLY_DEPTH once; paths keep this depth because the camera's z
		// is zeroed before it is added.
		m_PlaneStartAnchor.position += new Vector3(0.0f, 0.0f, FLY_DEPTH);
		m_PlaneEndAnchor.position += new Vector3(0.0f, 0.0f, FLY_DEPTH);

		m_Jingle = AudioManager.Instance.FindSFX("SSCICI_Jingle_Plane's Gift");
		if (m_Jingle == null)
		{
			Debug.LogError("No Audio Found");
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();
		if(!TriggerSupplyDrop())
		{
			m_IsDone = true;
		}
	}

	/// <summary>
	/// Only the last played level is searched, and only if it is a completed normal level; the
	/// first supply drop that is undelivered and belongs to a character other than this submap's is
	/// used.
	/// </summary>
	protected virtual bool TriggerSupplyDrop()
	{
		MapNode.LevelInfo lastLevel = SaveManager.Instance.GetLastPlayedLevel(m_SubMapContext.SubMap.Character);
		if (lastLevel.Type == MapNode.eLevelType.NORMAL)
		{
			int levelIndex = lastLevel.Index;
			bool levelCompleted = AchievementManager.Instance.IsLevelComplete(m_SubMapContext.SubMap.Character, levelIndex);
			if (levelCompleted)
			{
				var rewards = AchievementManager.Instance.GetRewardInfoForCharacterLevel(m_SubMapContext.SubMap.Character, levelIndex);
				foreach (var reward in rewards)
				{
					if (reward is SupplyDropRewardInfo)
					{
						// Assigned for every supply drop checked, so when none qualifies it holds
						// the last one seen.
						m_CurrentSupplyDrop = reward as SupplyDropRewardInfo;

						if (!m_CurrentSupplyDrop.HasBeenDelivered && m_CurrentSupplyDrop.Character != m_SubMapContext.SubMap.Character)
						{
							// Marked delivered before the flyover plays, so the reward is not
							// offered again on the next call.
							m_CurrentSupplyDrop.HasBeenDelivered = true;
							AchievementManager.Instance.OnRewardInfoUpdated();
							StartCoroutine(SubMapZoomController.ZoomCamera(415f, FlyOverSequence));

							return true;
						}
					}
				}
			}
		}

		return false;
	}

	protected virtual void FlyOverSequence()
	{
		m_SubMapContext.DisplayUI(false, false);

		AudioManager.Instance.PlayJingle(m_Jingle);

		if (m_SubMapContext.LetterBox != null)
		{
			// The letterbox reports back when its panel animation ends, and that callback starts
			// the flight.
			m_SubMapContext.LetterBox.PanelAnimationDone = OnLetterBoxAnimation;
			m_SubMapContext.LetterBox.Show();
		}
		else
		{
			FlyIn();
		}
	}

	protected virtual void OnLetterBoxAnimation(bool isHidden)
	{
		// Only the letterbox's shown event (isHidden false) starts the flight; the hide event is
		// ignored.
		if (!isHidden)
		{
			FlyIn();
		}
	}


	protected virtual void FlyIn()
	{
		LoadPlaneAnimation();

		Vector3 cameraPosition = CameraManager.Instance.MainCamera.transform.position;
		cameraPosition.z = 0.0f;

		// Anchors are offsets from the camera, so the path crosses whatever area the camera
		// currently shows.
		Vector3 endOffset = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;
		Vector3 startPos = cameraPosition + m_PlaneStartAnchor.position;
		Vector3 middlePos = cameraPosition + m_PlaneStartAnchor.position + endOffset * FLY_PATH_DROP_RATIO;

		m_PlaneAnimator.transform.position = startPos;
		Hashtable moveToParameters = new Hashtable();
		moveToParameters.Add("position", middlePos);
		moveToParameters.Add("speed", FLY_SPEED);
		moveToParameters.Add("easetype", iTween.EaseType.linear);
		moveToParameters.Add("oncomplete", new System.Action(OnFlownIn).Method.Name);
		moveToParameters.Add("oncompletetarget", gameObject);

		iTween.MoveTo(m_PlaneAnimator.gameObject, moveToParameters);
		AudioManager.Instance.PlaySFX("SSCICI_RM_Plane");
	}

	protected virtual void OnFlownIn()
	{
		FlyOut();
	}

	protected virtual void FlyOut()
	{
		Vector3 cameraPosition = CameraManager.Instance.MainCamera.transform.position;
		cameraPosition.z = 0.0f;

		Vector3 endOffset = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;
		Vector3 startOffset = cameraPosition + m_PlaneStartAnchor.position + endOffset * FLY_PATH_DROP_RATIO;
		Vector3 endPos = cameraPosition + m_PlaneStartAnchor.position + endOffset;

		// The plane is placed at a midpoint recomputed from the camera's current position before
		// it heads to the end anchor.
		m_PlaneAnimator.transform.position = startOffset;
		Hashtable moveToParameters = new Hashtable();
		moveToParameters.Add("position", endPos);
		moveToParameters.Add("speed", FLY_SPEED);
		moveToParameters.Add("easetype", iTween.EaseType.linear);
		moveToParameters.Add("oncomplete", new System.Action(OnFlyOverDone).Method.Name);
		moveToParameters.Add("oncompletetarget", gameObject);

		iTween.MoveTo(m_PlaneAnimator.gameObject, moveToParameters);
	}

	protected virtual void OnFlyOverDone()
	{
		Destroy(m_PlaneAnimator.gameObject);
		m_PlaneAnimator = null;

		OnSequenceDone();
	}

	protected virtual void OnSequenceDone()
	{
		// Hands the delivered reward to the context as MainMenuSupplyDropReward before ending the
		// state.
		m_SubMapContext.MainMenuSupplyDropReward = m_CurrentSupplyDrop;

		m_IsDone = true;
	}

	private void LoadPlaneAnimation()
	{
		// An existing plane is reused; if loading fails, the state is marked done.
		if (m_PlaneAnimator == null)
		{
			m_PlaneAnimator = Instantiate<PelviMex>(Resources.Load<PelviMex>(PLANE_ANIMATION_PATH));
			if (m_PlaneAnimator == null)
			{
				Debug.LogError("No plane animation found at path.");
				m_IsDone = true;
				return;
			}

			m_PlaneAnimator.transform.parent = transform;
		}
	}
}
