/*
 * Base for main menu states: Awake copies the serialized id into StateId, Start casts the shared
 * context to MainMenuContext, and the next state id comes from the inspector.
 */
using UnityEngine;

public class MainMenuState : State 
{

	[TypeSafeEnum(typeof(eMainMenuStateId))]
	public string m_MainMenuStateId;
	[TypeSafeEnum(typeof(eMainMenuStateId))]
	public string m_NextMainMenuStateId;
	protected MainMenuContext m_MainMenuContext;


	protected virtual void Awake() 
	{
		StateId = m_MainMenuStateId;
	}


	protected override void Start ()
	{
		base.Start ();
		m_MainMenuContext = m_CurrentContext as MainMenuContext;
	}


	public override string GetNextStateId ()
	{
		return m_NextMainMenuStateId;
	}
		
	public virtual void ResumeState()
	{
	}
}
