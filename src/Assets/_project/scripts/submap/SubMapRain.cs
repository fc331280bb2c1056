/*
 * Plays, fades out or disables a scrolling rain effect, based on the number of levels completed
 * and the submap progression state.
 */
using UnityEngine;
using TelraTia.Extensions;

public class SubMapRain : MonoBehaviour
{
  [SerializeField]
  protected ParallaxScrollController m_ScrollingRain = null;

  [SerializeField]
  protected Vector3 m_Offset = Vector3.zero;

  [SerializeField]
  protected int m_LeveltoRevealAfter = 1;

  [SerializeField]
  protected float m_Duration = 2;

  #region Unity lifecycle
  protected void OnDestroy()
  {
    if (m_ScrollingRain != null) Destroy(m_ScrollingRain.gameObject);
  }
  #endregion

  public void SetRain(SubMapProgression.eProgressionState progressionState, bool newLevelToReveal)
  {
    if (m_ScrollingRain != null)
    {
      // With m_LeveltoRevealAfter at 1, rain plays at 0 levels, or at exactly 1 when the state is
      // COMPLETE and a new level is pending. It fades at 1 when the state is REVEAL_NEW and is
      // disabled otherwise.
      if (AchievementManager.Instance.GetNumLevelsCompleted() < m_LeveltoRevealAfter ||
          ((AchievementManager.Instance.GetNumLevelsCompleted() == m_LeveltoRevealAfter) &&
          ((progressionState == SubMapProgression.eProgressionState.COMPLETE) && newLevelToReveal)))
      {
        // The rain is reparented to the camera so it follows the view, which is why OnDestroy
        // destroys it explicitly.
        m_ScrollingRain.transform.SetParent(CameraManager.Instance.MainCamera.transform);
        m_ScrollingRain.transform.localPosition = m_Offset;
        m_ScrollingRain.Play();
      }
      else if ((AchievementManager.Instance.GetNumLevelsCompleted() == m_LeveltoRevealAfter) && (progressionState == SubMapProgression.eProgressionState.REVEAL_NEW))
      {
        m_ScrollingRain.FadeOut(m_Duration, null);
      }
      else
      {
        m_ScrollingRain.gameObject.SetActive(false);
      }
    }
  }
}
