/*
 * Drives a submap button that opens the creativity lab, keeps a count of unseen rewards, and plays
 * a Toasty celebration when rewards arrive. Initialize reads the saved flags and either hides the
 * button or shows it at full size. FtuxSequence marks the first-time sequence as seen and dims the
 * screen with a circle overlay. That starts a callback chain: RevealButton, then
 * OnLabButtonRevealComplete, then NewRewardSequence, then the panel shows, the celebration plays
 * and the panel hides. The hide branch of OnBerrykinPanelAnimationComplete re-enables the button,
 * destroys the spawned Toasty and calls the stored m_OnDone once. Tapping the button sets the
 * unseen count to zero and saves it.
 */
using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

public class CreativityLabButton : MonoBehaviour
{
  // Save Keys
  public const string LAB_FTUX_SEEN_KEY = "LabFtuxSeen";
  public const string LAB_FTUX_BUTTON_TAPPED_KEY = "LabButtonTapped";
  public const string NUM_REWARDS_BEFORE_LAB_KEY = "NumCratesBeforeCreativityLab";
  public const string LAB_UNSEEN_REWARDS_KEY = "LabUnseenRewards";


  #region exposed to inspector
  [SerializeField, Header("Button")]
  protected UIButton m_Button = null;
  [SerializeField]
  protected Transform m_ButtonAnchor = null;
  [SerializeField]
  protected GameObject m_NotificationBall = null;
  [SerializeField]
  protected TextMesh m_NotificationText = null;
  [SerializeField]
  protected bool m_ShowUnseenRewardCount = false;
  [SerializeField]
  protected GameObject m_TouchBlocker = null;

  [SerializeField, Header("Berrykin")]
  protected UIPanel m_BerrykinPanel = null;
  [SerializeField]
  protected Transform m_BerrykinAnchor = null;
  protected Toasty m_Toasty = null;
  protected Vector3 m_ToastyOriginalPosition;
  [SerializeField]
  protected float m_ButtonRevealTime = 0.3f;

  [SerializeField, Header("VFX")]
  protected ParticleSystem m_SmokeParticles = null;
  [SerializeField]
  protected ParticleSystem m_SparkleParticles = null;
  [SerializeField]
  protected ParticleSystem m_SparkleBurstParticles = null;
  [SerializeField, Header("FTUX")]
  PulseHint m_PulseHint = null;
  [SerializeField]
  Transform m_CircleTransitionTarget = null;
  [SerializeField]
  float m_OverlayTransparency = 0.5f;

  [SerializeField, Header("SFX")]
  AudioClip m_ButtonAppearSFX = null;
  [SerializeField]
  AudioClip m_SparkleSFX = null;
  #endregion

  protected const string BERRYKIN_PATH = "Prefabs/CreativityLab/Toasty";

  protected const float BERRY_PANEL_SHOW_DELAY = 1.0f;
  protected const float BERRY_PANEL_HIDE_DELAY = 0.75f;
  protected const float BERRY_PANEL_FTUX_DEPTH_OFFSET = -10f;
  protected const float NOTIF_PUNCH_AMOUNT = 0.5f;
  protected const float NOTIF_REVEAL_TIME = 1f;
  protected const float FTUX_RADIUS = 150f;

  protected const string STARTER_PACK_ITEM_IDENTIFIER = "Truck";
  protected const int STARTER_PACK_ITEM_VALUE = 5;
  protected const int UPGRADE_PACK_ITEM_VALUE = 1;

  protected eCharacterId m_CharacterId;
  protected bool m_LabFtuxSeen = false;
  protected bool m_LabButtonTapped = false;
  protected bool m_InFtux = false;
  protected int m_NumUnseenRewards;

  protected System.Action m_OnDone;

  public bool LabFtuxSeen { get { return m_LabFtuxSeen; } }
  public bool InFtux { get { return m_InFtux; } }
  /// <summary>
  /// True once the crates rewarded reach the configured threshold. If the key is missing from
  /// config, the default of 0 lets any non-negative count pass.
  /// </summary>
  public bool CanShowLab
  {
    get
    {
      int numCratesRewarded = AchievementManager.Instance.GetNumCratesRewarded();
      // use an int value from config to gate the creativity lab
      int requiredCrates = ConfigurationManager.Instance.GetIntValue(NUM_REWARDS_BEFORE_LAB_KEY, 0);
      return numCratesRewarded >= requiredCrates;
    }
  }


  #region Unity lifecycle
  /// <summary>
  /// Handlers are attached here and detached in OnDestroy. The anchor position is captured before
  /// any FTUX depth nudge, so its z can be restored when the panel hides.
  /// </summary>
  protected void Awake()
  {
    m_Button.ButtonFiredResponse += OnLabButtonFired;
    m_BerrykinPanel.PanelAnimationComplete += OnBerrykinPanelAnimationComplete;

    m_ToastyOriginalPosition = m_BerrykinAnchor.position;
    m_ButtonAnchor.localScale = Vector3.zero;
    m_NotificationBall.SetActive(false);
    m_TouchBlocker.SetActive(false);
  }
  protected void OnDestroy()
  {
    m_Button.ButtonFiredResponse -= OnLabButtonFired;
    m_BerrykinPanel.PanelAnimationComplete -= OnBerrykinPanelAnimationComplete;
  }
  #endregion Unity lifecycle


  /// <summary>
  /// Before the FTUX has been seen, the button is disabled and shrunk to zero, and only
  /// FtuxSequence can reveal it. Once it has been seen, the button appears at once and pulses only
  /// if it has never been tapped and rewards are waiting.
  /// </summary>
  public void Initialize()
  {
    m_LabFtuxSeen = SaveManager.Instance.Load(LAB_FTUX_SEEN_KEY, false);
    m_LabButtonTapped = SaveManager.Instance.Load(LAB_FTUX_BUTTON_TAPPED_KEY, false);

    CalculateNumRewards();

    if (!m_LabFtuxSeen)
    {
      m_Button.SetEnabled(false);
      m_ButtonAnchor.transform.localScale = Vector3.zero;
    }
    else
    {
      RevealImmediate();

      if (!m_LabButtonTapped)
      {
        // play pulse hint
        Pulse(m_NumUnseenRewards > 0);
      }
    }

    ShowNotification();
  }


  /// <summary>
  /// The seen flag is saved before any animation runs, so the sequence will not replay in a later
  /// session. While m_InFtux is set, ShowNotification keeps the ball hidden and the panel-hide
  /// handler leaves the touch blocker up.
  /// </summary>
  public void FtuxSequence(System.Action onDone = null)
  {
    m_OnDone = onDone;
    m_InFtux = true;

    // block creativity lab in subsequent sessions, as we only want ftux anim play once
    m_LabFtuxSeen = true;
    SaveManager.Instance.Save(LAB_FTUX_SEEN_KEY, m_LabFtuxSeen);
    ShowNotification(false);

    // The overlay calls RevealButton when it finishes, which continues the chain.
    ShowOverlay(true);
    m_Button.SetEnabled(false);
    m_TouchBlocker.SetActive(true);
  }


  /// <summary>
  /// Does nothing but call onDone when the FTUX has not been seen. A null onDone keeps the callback
  /// already stored, which is how FtuxSequence's callback survives the parameterless call from
  /// OnLabButtonRevealComplete.
  /// </summary>
  public void NewRewardSequence(System.Action onDone = null)
  {
    if (m_LabFtuxSeen)
    {
      if (onDone != null)
      {
        m_OnDone = onDone;
      }

      CalculateNumRewards();
      ShowNotification();

      LoadBerrykinAnimation();
      // The panel is shown only if a Toasty instance exists; otherwise m_OnDone stays pending.
      if (m_Toasty != null)
      {
        if (m_InFtux)
        {
          // Move toasty closer a tiny bit
          m_BerrykinAnchor.Translate(0, 0, BERRY_PANEL_FTUX_DEPTH_OFFSET);
        }

        // show the berrykin panel after a delay
        StartCoroutine(
          DelayedCallback(BERRY_PANEL_SHOW_DELAY, () =>
          {
            m_BerrykinPanel.Show(true, true);
          })
        );
      }
    }
    else if (onDone != null)
    {
      onDone();
    }
  }
  /// <summary>
  /// Saves the new total but leaves m_NumUnseenRewards unchanged. The notification reflects the new
  /// total only after the next CalculateNumRewards, run by Initialize or NewRewardSequence.
  /// </summary>
  public void IncrementNumUnseenRewards(int numRewards)
  {
    SaveManager.Instance.Save(LAB_UNSEEN_REWARDS_KEY, m_NumUnseenRewards + numRewards);
  }
  public void HideToasty()
  {
    if (!m_BerrykinPanel.IsHidden)
    {
      m_BerrykinPanel.Hide(true, true);
    }
  }


  protected void RevealButton()
  {
    GameEvents.Fire(GameEvent.OnSubMapCreativityLabFTUXButtonShow, this);
    AudioManager.Instance.PlaySFX(m_ButtonAppearSFX);

    Hashtable ht = new Hashtable();
    // The button starts at quarter scale and eases to full size with an overshoot. iTween then
    // calls OnLabButtonRevealComplete by name on this GameObject.
    m_ButtonAnchor.localScale = new Vector3(0.25f, 0.25f, 1f);
    ht.Add("scale", Vector3.one);
    ht.Add("time", m_ButtonRevealTime);
    ht.Add("easetype", iTween.EaseType.easeOutBack);
    ht.Add("oncomplete", "OnLabButtonRevealComplete");
    ht.Add("oncompletetarget", gameObject);
    iTween.ScaleTo(m_ButtonAnchor.gameObject, ht);

    // The burst lands near the end of the scale-up; with the default 0.3 s reveal it fires at
    // 0.255 s.
    StartCoroutine(DelayedCallback(m_ButtonRevealTime * 0.85f, PlaySparkleBurst));
  }

  protected void RevealImmediate()
  {
    m_ButtonAnchor.localScale = Vector3.one;
  }

  protected void ShowOverlay(bool show)
  {
    var circleParams = new CircleTransitionManager.Parameters();
    circleParams.Origin = m_CircleTransitionTarget.position;
    circleParams.Radius = FTUX_RADIUS;
    circleParams.Alpha = m_OverlayTransparency;

    if (show)
    {
      SingletonComponent<CircleTransitionManager>.Instance.HideScreen(circleParams, RevealButton);
    }
    else
    {
      SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(circleParams, () =>
      {
        m_Button.SetEnabled(true);
      });
    }
  }

  protected void Pulse(bool enable)
  {
    if (m_PulseHint != null)
    {
      if (enable)
      {
        m_PulseHint.PlayHint(true, null);
      }
      else
      {
        m_PulseHint.StopHint();
      }
    }
  }


  protected void LoadBerrykinAnimation()
  {
    // Each call creates a new instance. It is moved to the UI layer and parented at the anchor
    // with zeroed local transform, so the panel carries it.
    m_Toasty = Instantiate(Resources.Load<Toasty>(BERRYKIN_PATH));
    if (m_Toasty != null)
    {
      m_Toasty.Initialize();
      m_Toasty.gameObject.ChangeLayersRecursively("UI");
      m_Toasty.transform.parent = m_BerrykinAnchor;
      m_Toasty.transform.localPosition = Vector3.zero;
      m_Toasty.transform.localRotation = Quaternion.identity;
    }
  }


  #region iTween callbacks
  protected void OnLabButtonRevealComplete()
  {
    if (m_SparkleParticles != null)
    {
      m_SparkleParticles.Play();
    }

    NewRewardSequence();
  }
  #endregion iTween callbacks

  /// <summary>
  /// Fired when the panel finishes animating. When the panel has just shown, the celebration
  /// starts; when it has just hidden, the sequence is cleaned up and finished.
  /// </summary>
  protected void OnBerrykinPanelAnimationComplete(bool isHidden)
  {
    if (!isHidden)
    {
      if (m_Toasty != null)
      {
        m_Toasty.PlayCelebrationAnimation(OnBerrykinAnimationComplete);
      }
    }
    else
    {
      // Only z is restored, which undoes the FTUX nudge and keeps any x or y the anchor has.
      m_BerrykinAnchor.position = new Vector3(
          m_BerrykinAnchor.position.x,
          m_BerrykinAnchor.position.y,
          m_ToastyOriginalPosition.z);

      if (m_Toasty != null)
      {
        Destroy(m_Toasty.gameObject);
        m_Toasty = null;
      }
      if (m_SmokeParticles != null)
      {
        m_SmokeParticles.Play();
      }

      m_Button.SetEnabled(true);
      if (!m_InFtux)
      {
        m_TouchBlocker.SetActive(false);
      }
      // The hint resumes only if the button has never been tapped and rewards are still waiting.
      Pulse(!m_LabButtonTapped && m_NumUnseenRewards > 0);

      // show notif, animate
      Hashtable ht = new Hashtable();
      // With NOTIF_PUNCH_AMOUNT at 0.5, the ball punches by half its scale on x and y over one
      // second.
      ht.Add("amount", new Vector3(NOTIF_PUNCH_AMOUNT, NOTIF_PUNCH_AMOUNT, 0f));
      ht.Add("time", 1f);
      iTween.PunchScale(m_NotificationBall.gameObject, ht);

      // Cleared after the call, so each stored callback runs at most once.
      if (m_OnDone != null)
      {
        m_OnDone();
        m_OnDone = null;
      }
    }
  }

  /// <summary>
  /// Waits 0.75 s after the celebration and then hides the panel, which leads into the hidden
  /// branch above.
  /// </summary>
  protected void OnBerrykinAnimationComplete(string legacy)
  {
    StartCoroutine(
      DelayedCallback(BERRY_PANEL_HIDE_DELAY, () => { m_BerrykinPanel.Hide(true, true); })
    );
  }


  protected void OnLabButtonFired()
  {
    // The telemetry event depends on whether unseen rewards were waiting, and both events record
    // the current view key.
    if (m_NumUnseenRewards > 0)
    {
      Telemetry.SendTelemetryEvent(
        Telemetry.eCustomTelemetryEvents.CREATIVITY_LAB_ENTERED_NOTIFICATION,
        new string[1] { FlowManager.Instance.CurrentView.Key });
    }
    else
    {
      Telemetry.SendTelemetryEvent(
        Telemetry.eCustomTelemetryEvents.CREATIVITY_LAB_ENTERED,
        new string[1] { FlowManager.Instance.CurrentView.Key });
    }

    if (!m_BerrykinPanel.IsHidden)
    {
      m_BerrykinPanel.Hide(true, true);
    }

    // The tapped flag and the zeroed count are saved, but the notification ball is not refreshed
    // here.
    m_LabButtonTapped = true;
    SaveManager.Instance.Save(LAB_FTUX_BUTTON_TAPPED_KEY, m_LabButtonTapped);

    m_NumUnseenRewards = 0;
    SaveManager.Instance.Save(LAB_UNSEEN_REWARDS_KEY, m_NumUnseenRewards);
  }

  protected void ShowNotification(bool showSparkle = true)
  {
    // The ball shows only when rewards are waiting, the FTUX has been seen and the FTUX is not
    // running.
    bool show = (m_NumUnseenRewards > 0 && m_LabFtuxSeen && !m_InFtux);
    if (show && showSparkle && m_SparkleParticles != null) m_SparkleParticles.Play();

    m_NotificationBall.SetActive(show);
    // With the count flag on, 7 shows as "7", while 12 shows as "+"; with the flag off the text is
    // always "+".
    m_NotificationText.text = m_ShowUnseenRewardCount && m_NumUnseenRewards < 10 ? m_NumUnseenRewards.ToString() : "+";
  }

  protected void PlaySparkleBurst()
  {
    if (m_SparkleBurstParticles != null)
    {
      AudioManager.Instance.PlaySFX(m_SparkleSFX);
      m_SparkleBurstParticles.Play();
    }
  }

  IEnumerator DelayedCallback(float delay, System.Action callback)
  {
    yield return new WaitForSeconds(delay);
    callback();
  }

  /// <summary>
  /// Starts from the saved count and adds 5 for each pending pack that contains "Truck" and 1 for
  /// each other pack. For example, saved 2 plus one Truck pack and one other gives 2 + 5 + 1 = 8.
  /// The result is not saved, so repeated calls rebuild it from the saved base.
  /// </summary>
  void CalculateNumRewards()
  {
    m_NumUnseenRewards = SaveManager.Instance.Load(LAB_UNSEEN_REWARDS_KEY, 0);

    for (int i = 0; i < AchievementManager.Instance.PacksToRevealInCreativityLab.Count; ++i)
    {
      m_NumUnseenRewards += AchievementManager.Instance.PacksToRevealInCreativityLab[i].Contains(STARTER_PACK_ITEM_IDENTIFIER) ?
        STARTER_PACK_ITEM_VALUE : UPGRADE_PACK_ITEM_VALUE;
    }
  }
}
