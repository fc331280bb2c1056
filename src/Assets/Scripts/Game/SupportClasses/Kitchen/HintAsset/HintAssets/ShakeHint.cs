/*
 * Shakes a hand hint left and right a set number of times. StartHint normalises the scale, resets
 * the hand and calls Hint, which plays the touch-start animation. Its callback OnHintStarted
 * issues each horizontal iTween move, and the tween's completion returns to OnHintDone. OnHintDone
 * either issues the next shake or plays the touch-end animation and ends the hint.
 */
using System.Collections;
using UnityEngine;
using TelraTia.Extensions;

public class ShakeHint : HandHint {
  [SerializeField]
  [Header("Shake Variables")]
  private float m_ShakeSpeed = 1000f;
  [SerializeField]
  private float m_ShakeDistance = 200f;
  [SerializeField]
  private int m_TotalShakes = 3;
  private int m_CurrentNumShakes = 0;

  public override void StartHint() {
    m_IsPlaying = true;

    //Make sure the local scale is always positive so we don't have shakes that are two big.
    Vector3 newScale = this.transform.lossyScale;
    newScale.x = newScale.x < 0 ? -1 : 1;
    newScale.y = newScale.y < 0 ? -1 : 1;
    newScale.z = 1;
    this.transform.SetLossyScale(newScale);

    m_HandHint.transform.localPosition = m_StartPosition;
    m_HandHint.transform.localScale = m_StartScale;
    m_HandHint.SetActive(true);
    Hint();
  }

  public override void StopHint(bool withCallbacks=true) {
    m_CurrentNumShakes = 0;
    base.StopHint(withCallbacks);
  }

  protected override void Hint() {
    m_CurrentNumShakes = 0;
    
    m_HandHint.transform.localPosition = Vector3.zero;
    m_HandHint.SetActive(true);
    PlayAnimation(ANIM_NAME_TOUCH_START,
                  OnHintStarted,
                  null,
                  ANIM_NAME_TOUCHING);
  }

  protected override void OnHintStarted() {
    // The base start callback runs only for the first shake, not for the repeated calls that come
    // from OnHintDone.
    if (m_CurrentNumShakes == 0) {
      base.OnHintStarted();
    }

    // The first move is half the distance, so the hand swings around its start. With a distance of
    // 200 and three shakes, the moves are +100, -200 and +200.
    float expectedX = m_CurrentNumShakes % 2 == 0 ? m_ShakeDistance : -m_ShakeDistance;
    if (m_CurrentNumShakes == 0) {
      expectedX /= 2;
    }
    m_CurrentNumShakes++;

    Hashtable parameters = new Hashtable();
    parameters.Add("x",
                   expectedX);
    parameters.Add("easetype",
                   iTween.EaseType.linear);
    parameters.Add("speed",
                   m_ShakeSpeed);
    parameters.Add("oncomplete",
                   "OnHintDone");
    parameters.Add("oncompletetarget",
                   gameObject);
    iTween.MoveBy(m_HandHint,
                  parameters);
  }

  protected override void OnHintDone() {
    if (m_CurrentNumShakes < m_TotalShakes) {
      OnHintStarted();
    }
    else {
      base.OnHintDone();
      PlayAnimation(ANIM_NAME_TOUCH_END,
                    EndHint,
                    null,
                    ANIM_NAME_IDLE);
    }
  }
}
