/*
 * Moves a hand hint along Bezier paths found under an anchor object, either in order or one chosen
 * at random. StartHint stops any running hint, normalises the scale and resets the path index.
 * Hint then places the hand and plays a start animation, whose callback OnHintStarted samples the
 * current path and tweens the hand along it. The tween's completion calls OnHintDone, which waits
 * and then lets NextPath either start the next path or end the hint. In release-move mode, the
 * last path ends with a click animation instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class MultiPathHint : HandHint {
  protected enum eType {
    CLICK_DRAG,
    RELEASE_MOVE
  };

  [Header("Path Variables")]
  [SerializeField]
  private eType m_MovementType;
  [Header("Path Anchor")]
  [SerializeField]
  private GameObject m_PathsAnchor;
  [SerializeField]
  [Header("Randomize Path")]
  private bool m_RandomizePath;
  [SerializeField]
  private bool m_HideBetweenPaths;

  /// <summary>
  /// Collected from the anchor's children, including inactive ones. This happens in Awake and again
  /// in StartHint if the array is still empty.
  /// </summary>
  private BezierPath[] m_HintPaths;

  [SerializeField]
  private float m_MovementSpeed = 300f;
  [SerializeField]
  private float m_BezierRatio = 0.01f;
  [SerializeField]
  [Header("Variables for non-random paths")]
  private float m_TimeBetweenPaths = 0.2f;
  /// <summary>
  /// Starts at -1 before the first path so that the sequential step in Hint lands on index 0.
  /// </summary>
  private int m_CurrentPath = -1;

  protected override void Awake() {
    base.Awake();
    
    if (m_PathsAnchor != null)
    {
      m_HintPaths = m_PathsAnchor.GetComponentsInChildren<BezierPath>(true);
    }
  }
  
  public override void StartHint() {
    if (m_HintPaths == null || m_HintPaths.Length == 0)
    {
      m_HintPaths = m_PathsAnchor != null ? m_PathsAnchor.GetComponentsInChildren<BezierPath>(true) : null;
      if (m_HintPaths == null || m_HintPaths.Length == 0)
      {
        Debug.LogWarning("Cannot start hint; no paths have been defined.");
        return;
      }
    }
    
    StopHint(false);
    m_IsPlaying = true;
    
    //Make sure the local scale is always positive so we don't have shakes that are two big.
    Vector3 newScale = transform.lossyScale;
    // Only the sign of each axis is kept, so the world scale becomes ±1 on x and y and 1 on z. For
    // example, a lossy scale of (-2, 0.5, 3) becomes (-1, 1, 1).
    newScale.x = newScale.x < 0 ? -1 : 1;
    newScale.y = newScale.y < 0 ? -1 : 1;
    newScale.z = 1;
    transform.SetLossyScale(newScale);

    m_CurrentPath = -1;
    Hint();
  }

  protected override void Hint() {
    Hint(OnHintStarted);
  }

  protected void Hint(Timer.OnDone onHintStarted) {
    if (m_RandomizePath) {
      // A random path is shown once, because NextPath ends the hint after any randomized path.
      m_CurrentPath = Random.Range(0, m_HintPaths.Length);
      m_HintPaths[m_CurrentPath].PreCalculatePoints();
      m_HandHint.transform.position = m_HintPaths[m_CurrentPath].GetPointOnPath(0, Space.World);
      m_HandHint.SetActive(true);
    }
    else {
      m_CurrentPath = (m_CurrentPath + 1) % m_HintPaths.Length;
      m_HintPaths[m_CurrentPath].PreCalculatePoints();
      // In sequential mode the hand jumps to a path's start only for the first path or when it was
      // hidden in between. Otherwise it carries on from where the previous path ended.
      if (m_CurrentPath == 0 || m_HideBetweenPaths) {
        m_HandHint.transform.position = m_HintPaths[m_CurrentPath].GetPointOnPath(0, Space.World);
        m_HandHint.SetActive(true);
      }
    }

    switch (m_MovementType) {
      case eType.RELEASE_MOVE:
        PlayAnimation(ANIM_NAME_CLICK,
                      onHintStarted,
                      null,
                      ANIM_NAME_IDLE);
        break;
      case eType.CLICK_DRAG:
        PlayAnimation(ANIM_NAME_TOUCH_START,
                      onHintStarted,
                      null,
                      ANIM_NAME_TOUCHING);
        break;
    }
  }

  protected override void OnHintStarted() {
    base.OnHintStarted();

    //Calculate points
    List<Vector3> points = new List<Vector3>();
    // Samples the path from 0 up to, but not including, 1 in steps of the ratio. With 0.01 this
    // gives about 100 points.
    for (float i = 0; i < 1; i += m_BezierRatio) {
      points.Add(m_HintPaths[m_CurrentPath].GetPointOnPath(i, Space.World));
    }

    //Run the movement.
    Hashtable parameters = new Hashtable();
    parameters.Add("path", points.ToArray());
    parameters.Add("movetopath", false);
    parameters.Add("axis", "x");
    parameters.Add("easetype", iTween.EaseType.linear);
    parameters.Add("speed", m_MovementSpeed);
    parameters.Add("orienttopath", false);
    // iTween sends the OnHintDone message to this object when the move ends, which continues the
    // cycle.
    parameters.Add("oncomplete", "OnHintDone");
    parameters.Add("oncompletetarget", gameObject);
    iTween.MoveTo(m_HandHint,
                  parameters);
  }

  protected override void OnHintDone() {
    if (m_ParticleTrail != null) {
      m_ParticleTrail.Stop();
    }

    switch (m_MovementType) {
      case eType.RELEASE_MOVE:
        // When the current index is the last path in release-move mode, the pause and NextPath are
        // skipped and the hint finishes with FinalClick.
        if (m_CurrentPath == m_HintPaths.Length - 1) {
          FinalClick();
          return;
        }
        break;
      case eType.CLICK_DRAG:
        PlayAnimation(ANIM_NAME_TOUCH_END,
                      ANIM_NAME_IDLE);
        break;
    }

    StartTimer(m_TimeBetweenPaths, NextPath);
  }

  protected void NextPath() {
    // Hide the hand
    if (m_RandomizePath || m_CurrentPath == m_HintPaths.Length - 1 || m_HideBetweenPaths) {
      m_HandHint.SetActive(false);
    }

    // Check the ending condition
    if (m_RandomizePath || m_CurrentPath == m_HintPaths.Length - 1) {
      base.OnHintDone();
      EndHint();
    }
    // Continue with the next path if possible
    else {
      Hint(OnHintStarted);
    }
  }

  /// <summary>
  /// On this route the hint ends through the click animation's callback rather than through
  /// NextPath.
  /// </summary>
  protected void FinalClick() {
    PlayAnimation(ANIM_NAME_CLICK,
                  EndHint,
                  null,
                  ANIM_NAME_IDLE);
  }
}
