/*
 * Makes a world-map prop disappear on reveal by sliding it horizontally to the x position of
 * m_Direction while fading it to transparent. When the second state is shown directly, it hides
 * the first renderer found among its children instead. RevealDone is named as the move tween's
 * completion handler; it runs the stored callback and then clears it.
 */
using System.Collections;
using UnityEngine;

public class DisappearingEvolutionProp : WorldMapEvolutionProp
{
	[SerializeField]
	protected Transform m_Direction;
	
	[SerializeField]
	protected float m_TimeMovement = 1f;
	
	[SerializeField]
	protected float m_TimeAlpha = 1f;
	
	public override void Reveal(System.Action onDone = null)
	{
		m_OnDone = onDone;

		Hashtable positionParams = new Hashtable();
		
		// Only x is tweened, so the prop keeps its current y and z while it slides.
		positionParams.Add("x", m_Direction.position.x);
		positionParams.Add("time", m_TimeMovement);
		positionParams.Add("easetype", iTween.EaseType.easeInOutQuad);
		positionParams.Add("oncomplete", "RevealDone");
		positionParams.Add("oncompletetarge", gameObject);

		iTween.MoveTo(gameObject, positionParams);
		// The fade has its own duration, separate from the move, so the two need not finish
		// together.
		iTween.FadeTo(gameObject, 0f, m_TimeAlpha);
	}
	
	public override void ShowSecondState(System.Action onDone = null)
	{
		Renderer renderer = GetComponentInChildren<Renderer>(true);

		if (renderer != null)
		{
			renderer.enabled = false;
		}

		base.ShowSecondState(onDone);
	}

	private void RevealDone()
	{
		if(m_OnDone != null)
		{
			m_OnDone();
		}
		
		m_OnDone = null;
	}
}
