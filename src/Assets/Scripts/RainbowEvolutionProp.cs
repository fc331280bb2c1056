/*
 * Reveals a rainbow by swapping in a temporary copy of its material that uses an alpha cutoff
 * shader with a mask texture. It then raises the cutoff from 0 to 1 over m_Time seconds before
 * restoring the original material. If the renderer, mask or shader is missing, the reveal finishes
 * at once. The first state simply hides the visual.
 */
using System.Collections;
using UnityEngine;

public class RainbowEvolutionProp : WorldMapEvolutionProp
{
	protected const string ALPLHA_CUTOFF_PROPERTY = "_AlphaCutoff";
	protected const string REVEAL_SHADER = "TelraTia/Alpha Cutoff";
	protected const string MASK_PROPERTY = "_MaskTex";
	protected const string MASK_DIMENSIONS = "_MaskDimensions";
	
	[SerializeField]
	protected GameObject m_Visual;
	
	[SerializeField]
	protected Texture m_Mask;
	
	private Material m_OriginalMaterial;
	private Material m_RevealMaterial;
	
	[SerializeField]
	protected float m_Time = 3f;
	
	[SerializeField]
	protected Vector2 m_MaskDimensions = Vector2.zero;
	
	public override void ShowFirstState(System.Action onDone = null)
	{
		if(m_Visual != null)
		{
			m_Visual.SetActive(false);
		}
		
		base.ShowFirstState(onDone);
	}
	
	public override void Reveal(System.Action onDone = null)
	{
		m_OnDone = onDone;
		
		Renderer renderer = m_Visual.GetComponent<Renderer>();
	
		if(m_Visual != null && renderer != null && m_Mask != null)
		{
			m_Visual.SetActive(true);
			
			m_OriginalMaterial = renderer.sharedMaterial;
			// A copy is edited, so the shared original and any other renderers using it stay
			// unchanged.
			m_RevealMaterial = Instantiate(m_OriginalMaterial) as Material;
			m_RevealMaterial.name = m_RevealMaterial.name = "Revealing";
			
			Shader shader = Shader.Find(REVEAL_SHADER);
			
			if(shader != null)
			{
				m_RevealMaterial.shader = shader;
				m_RevealMaterial.SetTexture(MASK_PROPERTY, m_Mask);
				m_RevealMaterial.SetVector(MASK_DIMENSIONS, new Vector4(m_MaskDimensions.x, m_MaskDimensions.y, 0f, 0f));
				renderer.sharedMaterial = m_RevealMaterial;
				
				StartCoroutine("RevealCoroutine");
				
				return;
			}
		}
		
		OnRevealDone();
	}

	private void SetRevealCutoff(float cutoff)
	{
		// This guard keeps the coroutine from failing against a shader that lacks the cutoff
		// property.
		if(m_RevealMaterial != null && m_RevealMaterial.HasProperty(ALPLHA_CUTOFF_PROPERTY))
		{
			m_RevealMaterial.SetFloat(ALPLHA_CUTOFF_PROPERTY, cutoff);
		}
	}

	protected virtual IEnumerator RevealCoroutine()
	{	
		float currentTime = 0f;
		float ratio = 0f;
		float targetRatio = 1f;
		
		while(ratio < targetRatio)
		{
			// Example: with m_Time 3 and 0.5 s frames, the ratio goes 0, 0.167, 0.333 and so on,
			// reaching 1 when currentTime hits 3, which ends the loop. The first frame sets 0
			// because the time is added after the ratio is taken.
			ratio = Mathf.Min(currentTime / m_Time, targetRatio);
			SetRevealCutoff(ratio);
			
			currentTime += Time.deltaTime;
			
			yield return null;
		}
		
		SetRevealCutoff(ratio);
		
		OnRevealDone();
	}

	private void OnRevealDone()
	{
		Renderer renderer = m_Visual.GetComponent<Renderer>();
		
		if(renderer != null)
		{
			// Putting the original shared material back leaves the renderer as it was before the
			// reveal.
			renderer.sharedMaterial = m_OriginalMaterial;
			m_RevealMaterial = null;
		}
		
		if(m_OnDone != null)
		{
			m_OnDone();
		}
	}
}
