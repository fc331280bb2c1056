using UnityEngine;

public class DialoguePuppet : MonoBehaviour
{

	#region Editor Variables

	[SerializeField]
	string m_Id;
	[SerializeField]
	AlriLix m_Sprite;

	#endregion

	#region Functions
	
	/// <summary>
	/// Sets the pose of the puppet
	/// </summary>
	/// <param name="poseId"></param>
	public void SetPose(string poseId)
	{
		if (m_Sprite != null && m_Sprite.AtlasData.Sprites.Contains(m_Id + poseId))
		{
			m_Sprite.SwitchSprite(m_Id + poseId);
		}
	}

	#endregion
}
