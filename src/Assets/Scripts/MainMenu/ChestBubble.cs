/*
 * Recolours a chest renderer for one character and pops it into view. Show clones the chest's
 * shared material, puts in that character's ramp texture when both the shader property and the
 * resource exist, and swaps the clone onto the renderer. Reveal then scales the object from zero
 * to full size with an overshooting ease.
 */
using UnityEngine;
using System.Collections;

public class ChestBubble : MonoBehaviour
{
	const string CHEST_RAMP_PATH = "Textures/SubMap/RewardRamps/{0}";
	const string RAMP_TEXTURE_PROPERTY = "_RampTex";
	const float REVEAL_TIME = 0.4f;

	[SerializeField]
	protected Renderer m_Chest;

	protected Material m_NewMaterial;

	public void Show(eCharacterId characterId)
	{
		m_NewMaterial = Instantiate<Material> (m_Chest.sharedMaterial);
		m_NewMaterial.name = m_NewMaterial.name.Replace("Clone", (string)characterId);
		if(m_NewMaterial.HasProperty(RAMP_TEXTURE_PROPERTY))
		{
			Texture texture = Resources.Load<Texture> (string.Format (CHEST_RAMP_PATH, characterId));
			if(texture != null)
			{
				m_NewMaterial.SetTexture(RAMP_TEXTURE_PROPERTY, texture);
			}
		}
		m_Chest.sharedMaterial = m_NewMaterial;
		Reveal ();
	}

	protected void Reveal() 
	{
		gameObject.SetActive(true);
		// Scale starts at zero so the tween always grows from nothing, even on repeat calls.
		gameObject.transform.localScale = Vector3.zero;
		Hashtable parms = new Hashtable();
		parms.Add("scale", Vector3.one);
		parms.Add("time", REVEAL_TIME);
		parms.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(gameObject, parms);
	}


}
