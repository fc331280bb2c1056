/*
 * Opens the store for a character's pack. It fades out the listed UI elements and the star
 * counter, sends a store entry telemetry event, and asks the flow manager to load the store
 * additively with HideStoreSequence as the close callback. On close, the optional onHide runs once
 * and the UI fades back in. Nothing happens when the character has no pack name.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;

public class StoreLauncher : MonoBehaviour
{
	[SerializeField]
	private StarCounter				m_StarCounter;

	[Header("UI Elements To Hide")]
	[SerializeField]
	protected List< GameObject > 	m_UIElements 		= new List< GameObject >();

	private const float				UI_FADE_TIME		= 0.3f;

	private eCharacterId			m_CharacterId;
	private string					m_PackName;
	private bool 					m_IsUpgrade;

	private System.Action			m_OnHide;



	/// <summary>
	/// Keeps the request in fields that TriggerStore and HideStoreSequence read later, so a second
	/// call before the store closes replaces them.
	/// </summary>
	public void 		LaunchStore( eCharacterId characterId, bool isUpgrade = false, System.Action onHide = null )
	{
		m_CharacterId 	= characterId;
		m_PackName		= GenericFunctions.GetPackName( m_CharacterId );
		m_IsUpgrade		= isUpgrade;
		m_OnHide 		= onHide;

		if ( !string.IsNullOrEmpty( m_PackName ) )
		{
			ShowStoreSequence();
		}
	}

	private void 		ShowStoreSequence()
	{
		DisplayUI( false, false );
		TriggerStore();
	}

	private void 		TriggerStore()
	{
		Telemetry.SendTelemetryEvent( Telemetry.eCustomTelemetryEvents.STORE_ENTRY, (string)m_CharacterId );

		Dictionary< string, object > 	parameters = new Dictionary< string, object >();
		parameters.Add( "CHARACTER_ID", m_CharacterId );
		parameters.Add( "PACK_NAME", m_PackName );
		parameters.Add( "IS_UPGRADE", m_IsUpgrade );
		StoreView.OnClose 				closeAction = HideStoreSequence;
		parameters.Add( "ON_CLOSE", 	closeAction );

		// Trigger store
		FlowManager.Instance.TriggerAction( "GO_TO_STORE", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive );
	}

	private void 		HideStoreSequence()
	{
		if ( m_OnHide != null )
		{
			m_OnHide();
			// Cleared after use so a later close without a new callback does not run it again.
			m_OnHide = null;
		}

		DisplayUI( true );
	}

	private void 		DisplayUI( bool enableColliders, bool immediate = false )
	{
		this.StartStoppableCoroutine( GenericFunctions.DisplayUI( m_UIElements, enableColliders, UI_FADE_TIME, 0.0f, immediate ) );

		// Alpha 1 when showing and 0 when hiding; colliders come back only when showing.
		float	targetAlpha = ( enableColliders ? 1 : 0 );

		if ( m_StarCounter != null )
		{
			m_StarCounter.Fade( targetAlpha, UI_FADE_TIME, enableColliders );
		}
	}
}
