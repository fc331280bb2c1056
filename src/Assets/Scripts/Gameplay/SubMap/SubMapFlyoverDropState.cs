/*
 * Extends the plane flyover so that, halfway along the flight, a reward prefab falls by parachute
 * onto a level icon on the submap. TriggerSupplyDrop picks the first undelivered reward that the
 * subclass accepts through IsRewardDroppable, flags it delivered and starts the camera zoom, after
 * which the inherited sequence flies the plane in. When the plane reaches the path midpoint,
 * DropReward spawns the reward and its parachute, and the plane flies out while the reward moves
 * and scales toward its target. The state ends in OnDropped rather than when the plane leaves, or
 * at once if no target icon exists.
 */
using System.Collections;
using TelraTia.CyteTec;
using UnityEngine;

public abstract class SubMapFlyoverDropState : SubMapFlyoverState
{
	protected const string PARACHUTE_ANIMATION_PATH = "Animations/Flyover/CrateDrop/Prefab/CrateDrop";
	/// <summary>
	/// {0} is filled with RewardName, so the crate subclass loads SubmapReward_Crate.
	/// </summary>
	protected const string REWARD_PREFAB_PATH = "Prefabs/Payoffs/SubmapReward_{0}";

	/// <summary>
	/// Local offsets of the parachute once it is parented to the reward; chest rewards use a lower
	/// offset than any other reward.
	/// </summary>
	private static readonly Vector3 CHEST_PARACHUTE_OFFSET = new Vector3(0f, 30f, 1f);
	private static readonly Vector3 CRATE_PARACHUTE_OFFSET = new Vector3(0f, 60f, 1f);
	private static readonly Vector3 DROP_START_SCALE = new Vector3(1.25f, 1.25f, 1f);
	private static readonly Vector3 DROP_END_SCALE = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// The scale-in and scale-down times add up to DROP_TIME (0.5 + 1.25 = 1.75 seconds), so the
	/// reward reaches full size as its fall ends.
	/// </summary>
	private const float SCALE_IN_TIME = 0.5f;
	private const float SCALE_DOWN_TIME = 1.25f;
	private const float DROP_TIME = 1.75f;

	protected PelviMex m_ParachuteAnimator;

	protected SupplyDropRewardContext m_DroppedReward;

	protected LevelIcon m_TargetLevel;

	protected abstract bool IsRewardDroppable(SupplyDropRewardInfo rewardInfo);

	/// <summary>
	/// Subclasses override this to choose which SubmapReward prefab variant is loaded.
	/// </summary>
	protected virtual string RewardName { get { return string.Empty; } }

	protected virtual void LoadDroppedReward()
	{
		// The target icon is looked up before spawning; a null result is handled in DropReward by
		// abandoning the drop.
		m_TargetLevel = m_SubMapContext.SubMap.NodeManager.GetLevelIconForReward(m_CurrentSupplyDrop, m_SubMapContext.SubMap.Character);
		m_DroppedReward = Instantiate<SupplyDropRewardContext>(Resources.Load<SupplyDropRewardContext>(string.Format(REWARD_PREFAB_PATH, RewardName)));
		if (m_DroppedReward != null)
		{
			m_DroppedReward.Initialize(m_SubMapContext.SubMap, m_CurrentSupplyDrop, m_TargetLevel);
			// The reward stays under this state's transform while it falls, until OnDropped passes
			// it to the level icon.
			m_DroppedReward.transform.parent = transform;
		}
	}

	/// <summary>
	/// Uses the same last-played-level checks as the base, but the reward choice goes through
	/// IsRewardDroppable instead of the base rule on character; the first droppable reward not yet
	/// delivered wins.
	/// </summary>
	protected override bool TriggerSupplyDrop()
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
						SupplyDropRewardInfo supplyDrop = reward as SupplyDropRewardInfo;
						if (IsRewardDroppable(supplyDrop))
						{
							m_CurrentSupplyDrop = supplyDrop;
							if (!m_CurrentSupplyDrop.HasBeenDelivered)
							{
								// Flagged before anything is shown, so a later call skips this
								// reward even if the flyover does not finish.
								SetDelivered(m_CurrentSupplyDrop);
								// FlyOverSequence is handed to the zoom coroutine, and the
								// inherited letterbox and fly-in chain continues from there.
								StartCoroutine(SubMapZoomController.ZoomCamera(415f, FlyOverSequence));
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Virtual so subclasses can change how delivery is recorded; this version sets the flag and
	/// notifies AchievementManager.
	/// </summary>
	protected virtual void SetDelivered(SupplyDropRewardInfo rewardInfo)
	{
		rewardInfo.HasBeenDelivered = true;
		AchievementManager.Instance.OnRewardInfoUpdated();
	}

	protected override void OnFlownIn()
	{
		// The drop starts before the plane is sent on, so the reward leaves from the plane's
		// midpoint position.
		DropReward();

		base.OnFlownIn();
	}

	protected void DropReward()
	{
		LoadParachuteAnimation();
		LoadDroppedReward();

		// Without a target icon the drop is abandoned: the achievement is marked complete, the
		// parachute removed and the state ended, while the plane still flies out because OnFlownIn
		// calls the base afterward.
		if (m_TargetLevel == null)
		{
			Debug.LogError("No valid drop location found. Setting achivement as completed.");
			m_CurrentSupplyDrop.Achievement.IsCompleted = true;
			Destroy(m_ParachuteAnimator.gameObject);
			OnSequenceDone();
			return;
		}

		m_ParachuteAnimator.transform.parent = m_DroppedReward.transform;
		m_ParachuteAnimator.transform.localPosition = m_CurrentSupplyDrop is ChestRewardInfo ? CHEST_PARACHUTE_OFFSET : CRATE_PARACHUTE_OFFSET;

		Vector3 cameraPosition = CameraManager.Instance.MainCamera.transform.position;
		cameraPosition.z = 0.0f;

		Vector3 endOffset = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;

		// The drop starts at the flight midpoint, as in FlyIn: anchors at x -500 and 500 with the
		// camera at x 0 give an endOffset of 1000 and a start x of 0. Camera z is zeroed so the
		// anchors' depth is kept.
		Vector3 startPos = cameraPosition + m_PlaneStartAnchor.position + endOffset * FLY_PATH_DROP_RATIO;
		Vector3 endPos = m_TargetLevel.RewardAnchor.position + new Vector3(0.0f, 0.0f, -1.0f);
		// Copying the start depth keeps the fall in x and y only.
		endPos.z = startPos.z;

		m_DroppedReward.transform.position = startPos;

		Hashtable moveToParameters = new Hashtable();
		moveToParameters.Add("position", endPos);
		moveToParameters.Add("time", DROP_TIME);
		moveToParameters.Add("easetype", iTween.EaseType.linear);
		// iTween calls completion handlers by name on the oncompletetarget object; taking the name
		// from a delegate keeps it tied to the real method.
		moveToParameters.Add("oncomplete", new System.Action(OnDropped).Method.Name);
		moveToParameters.Add("oncompletetarget", gameObject);

		iTween.MoveTo(m_DroppedReward.gameObject, moveToParameters);

		// The reward starts at zero scale and grows to 1.25, and OnScaledIn then shrinks it back
		// to 1.
		m_DroppedReward.transform.localScale = Vector3.zero;
		Hashtable scaleTweenParameters = new Hashtable();
		scaleTweenParameters.Add("scale", DROP_START_SCALE);
		scaleTweenParameters.Add("time", SCALE_IN_TIME);
		scaleTweenParameters.Add("easetype", iTween.EaseType.linear);
		scaleTweenParameters.Add("oncomplete", new System.Action(OnScaledIn).Method.Name);
		scaleTweenParameters.Add("oncompletetarget", gameObject);

		iTween.ScaleTo(m_DroppedReward.gameObject, scaleTweenParameters);
	}

	protected void OnScaledIn()
	{
		Hashtable scaleTweenParameters = new Hashtable();
		scaleTweenParameters.Add("scale", DROP_END_SCALE);
		scaleTweenParameters.Add("time", SCALE_DOWN_TIME);
		scaleTweenParameters.Add("easetype", iTween.EaseType.linear);

		iTween.ScaleTo(m_DroppedReward.gameObject, scaleTweenParameters);
	}

	protected virtual void OnDropped()
	{
		// Snaps to the landing point at the anchor's own depth minus 1, not at the flight depth
		// that the tween used.
		m_DroppedReward.transform.position = m_TargetLevel.RewardAnchor.position + new Vector3(0.0f, 0.0f, -1.0f);

		Destroy(m_ParachuteAnimator.gameObject);

		m_TargetLevel.SetReward(m_DroppedReward);

		// Counts of zero or less mean this is the first chest or crate ever rewarded; only then is
		// marketing skipped and the landing event fired.
		if ((AchievementManager.Instance.GetNumChestsRewarded() <= 0 && m_DroppedReward.SupplyDropInfo is ChestRewardInfo) ||
			(AchievementManager.Instance.GetNumCratesRewarded() <= 0 && m_DroppedReward.SupplyDropInfo is CrateRewardInfo))
		{
			m_SubMapContext.SubMap.SkipMarketing = true;
			GameEvents.Fire(GameEvent.OnSubMapRewardLanded, this, m_DroppedReward);
		}

		// The state is marked done before the hint effect plays.
		OnSequenceDone();

		m_DroppedReward.PlayVFXHint();
	}

	protected override void OnLetterBoxAnimation(bool isHidden)
	{
		if (!isHidden)
		{
			FlyIn();
		}
	}

	/// <summary>
	/// Only removes the plane, because in this state the sequence ends in OnDropped or DropReward,
	/// not when the plane leaves.
	/// </summary>
	protected override void OnFlyOverDone()
	{
		Destroy(m_PlaneAnimator.gameObject);
		m_PlaneAnimator = null;
	}

	/// <summary>
	/// Unlike the base, this leaves MainMenuSupplyDropReward unset and refreshes the star counter
	/// instead.
	/// </summary>
	protected override void OnSequenceDone()
	{
		m_SubMapContext.SubMap.UIManager.RefreshStarCounter();
		m_IsDone = true;
	}

	private void LoadParachuteAnimation()
	{
		// An existing parachute is reused; if loading fails, the state is marked done.
		if (m_ParachuteAnimator == null)
		{
			m_ParachuteAnimator = Instantiate<PelviMex>(Resources.Load<PelviMex>(PARACHUTE_ANIMATION_PATH));
			if (m_ParachuteAnimator == null)
			{
				Debug.LogError("No plane animation found at path.");
				m_IsDone = true;
				return;
			}

			m_ParachuteAnimator.transform.parent = transform;
		}
	}
}
