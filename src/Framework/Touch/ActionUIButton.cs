using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A UIButton that triggers its flow action (m_ActionKey) when fired.
/// </summary>
public class ActionUIButton : UIButton
{
	public override void OnButtonFire()
	{
		base.OnButtonFire();

		if (!string.IsNullOrEmpty(m_ActionKey))
		{
			FlowManager.Instance.TriggerAction(m_ActionKey, null, null, LoadSceneMode.Additive);
		}
	}
}
