/*
 * Shows scrolling rain while the prop is in its first state and fades it out over m_Duration
 * seconds to reveal. The reveal callback runs once the fade reports that it has stopped, and is
 * then cleared. The rain object starts inactive in Awake.
 */
using UnityEngine;

public class RainEvolutionProp : WorldMapEvolutionProp
{
	[SerializeField]
	protected ParallaxScrollController m_ScrollingRain;
	
	[SerializeField]
	protected float m_Duration = 2f;
	
	private void Awake()
	{
		m_ScrollingRain.gameObject.SetActive(false);
	}
	
	public override void ShowFirstState(System.Action onDone = null)
	{
		if(m_ScrollingRain != null)
		{
			m_ScrollingRain.gameObject.SetActive(true);
			m_ScrollingRain.Play();
		}
		
		base.ShowFirstState(onDone);
	}
	
	public override void Reveal(System.Action onDone = null)
	{
		m_OnDone = onDone;
		
		StopRain();
	}
	
	private void OnRainStop()
	{
		if(m_OnDone != null)
		{
			m_OnDone();
		}
		
		m_OnDone = null;
	}
	
	private void StopRain()
	{
		m_ScrollingRain.FadeOut(m_Duration, OnRainStop);
	}
}
