using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// The dialogue cutscene (GO_TO_DIALOGUE_CUTSCENE): shows a <see cref="DialogueObject"/>'s left and right puppets and goes
/// through its dialogue infos in order, posing the puppets and playing each info's voiceover. When the last one has ended,
/// the dialogue is recorded as played and the view closes, giving the view that opened it focus back.
/// </summary>
public class DialogueCutsceneView : PopupView
{
  #region Constants

  public const string DIALOGUE_CHARACTER_KEY = "DialogueCharacter";
  public const string DIALOGUE_OBJECT_KEY = "DialogueObject";

  #endregion

  #region Editor exposed fields

  [SerializeField]
  private Transform m_LeftAnchor;
  [SerializeField]
  private Transform m_RightAnchor;

  #endregion

  #region Private fields

  private eCharacterId m_Character;
  private DialogueObject m_DialogueObject;
  private DialoguePuppet m_LeftPuppet;
  private DialoguePuppet m_RightPuppet;
  private int m_InfoIndex = -1;

  #endregion

  #region View overrides

  /// <summary>
  /// Takes the dialogue and its character from the opening parameters and shows the dialogue's puppets.
  /// </summary>
  public override void OnViewLoaded(Dictionary<string, object> parameters)
  {
    base.OnViewLoaded(parameters);

    if (parameters.ContainsKey(DIALOGUE_CHARACTER_KEY))
    {
      m_Character = (eCharacterId)parameters[DIALOGUE_CHARACTER_KEY];
    }

    m_DialogueObject = parameters.ContainsKey(DIALOGUE_OBJECT_KEY) ? parameters[DIALOGUE_OBJECT_KEY] as DialogueObject : null;

    if (m_DialogueObject != null)
    {
      m_LeftPuppet = ShowPuppet(m_DialogueObject.LeftCharacter, m_LeftAnchor);
      m_RightPuppet = ShowPuppet(m_DialogueObject.RightCharacter, m_RightAnchor);
    }
  }

  protected override void OnViewOpened()
  {
    base.OnViewOpened();

    PlayNextInfo();
  }

  #endregion

  #region Private methods

  private DialoguePuppet ShowPuppet(DialoguePuppet puppetPrefab, Transform anchor)
  {
    return puppetPrefab == null ? null : Instantiate(puppetPrefab, anchor != null ? anchor : transform, false);
  }

  /// <summary>
  /// Poses the puppets for the next dialogue info and plays its voiceover, or ends the dialogue after the last one.
  /// </summary>
  private void PlayNextInfo()
  {
    m_InfoIndex++;

    List<DialogueObject.DialogueInfo> infos = m_DialogueObject != null ? m_DialogueObject.DialogueInfos : null;
    if (infos == null || m_InfoIndex >= infos.Count)
    {
      EndDialogue();
      return;
    }

    DialogueObject.DialogueInfo info = infos[m_InfoIndex];
    if (m_LeftPuppet != null)
    {
      m_LeftPuppet.SetPose(info.LeftPoseId);
    }
    if (m_RightPuppet != null)
    {
      m_RightPuppet.SetPose(info.RightPoseId);
    }

    if (info.Vo != null)
    {
      SingletonComponent<VoiceoverManager>.Instance.Play(info.Vo, null, OnVoiceoverEnded, null, null, OnVoiceoverEnded, OnVoiceoverEnded);
    }
    else
    {
      PlayNextInfo();
    }
  }

  private void OnVoiceoverEnded(VoiceoverResource voiceover)
  {
    PlayNextInfo();
  }

  private void EndDialogue()
  {
    if (m_DialogueObject != null)
    {
      AchievementManager.Instance.SaveDialogueCutscene(m_Character, m_DialogueObject.name);
    }

    FlowManager.Instance.TriggerAction(CLOSE_ACTION_KEY, null, null, LoadSceneMode.Additive);
  }

  #endregion
}
