/*
 * Drives the per-character sub-map as the player progresses: it reveals path nodes, sets level
 * icon states, shows props and rewards, and drives terrain desaturation and rain. Initialize wires
 * in the managers, enables the configured garage, marks rough terrain patches, then runs
 * UpdateProgression and UpdateGroundDesaturation for either the intro or the restored state.
 * Reveals run either at once or animated, with m_RevealStartNode, m_RevealTargets and
 * m_NodesToReveal as shared state. The end of an animated reveal triggers the icon updates, and
 * once every reveal target has reported, the previous level states are saved and the caller's
 * callback fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SubMapProgression : MonoBehaviour
{
	/// <summary>
	/// COMPLETE and HIDE_NEW share the value 0 with INITIALIZE, so passing either of them to
	/// UpdateProgression or UpdateGroundDesaturation takes the INITIALIZE branch.
	/// </summary>
	public enum eProgressionState { INITIALIZE = 0, INTRO, REVEAL_FIRST, REVEAL_NEW, POST_REVEAL, COMPLETE = INITIALIZE, HIDE_NEW = INITIALIZE }

	/// <summary>
	/// Passed to MapNode.Reveal as the reveal time for animated (non-immediate) reveals.
	/// </summary>
	public const float NODE_REVEAL_TIME 		= 1.0f;
	/// <summary>
	/// Formatted with "Chest" or "Crate" in LoadAndAssignReward, e.g.
	/// "Prefabs/Payoffs/SubmapReward_Chest".
	/// </summary>
	private const string REWARD_PREFAB_PATH 	= "Prefabs/Payoffs/SubmapReward_{0}";
	/// <summary>
	/// Formatted with the character id to build the configuration key that holds that character's
	/// rough patch list.
	/// </summary>
	private const string ROUGH_CONFIG_SUFFIX 	= "{0}_ROUGH";
	private const string GARAGE_CONFIG_SUFFIX	= "{0}_GARAGE";
    /// <summary>
    /// Configuration float giving how many nodes past the garage become rough; 0 or less disables
    /// the garage patch.
    /// </summary>
    private const string GARAGE_ROUGHT_CONFIG   = "RoughNodesPostGarage";
    
    protected const string PATH_REVEAL_SFX_TAG = "Path_Reveal";

    private const string SUBMAP_TAP_HINT_RESOURCE_PATH                      = "Prefabs/Hints/SubMapTapHint"; 
    private const string SUBMAP_REVEAL_PARTICLE_RESOURCE_PATH               = "Prefabs/SubMap/RevealParticle"; 

	private SubMapManager 							m_SubMapManager; 
	private eCharacterId 							m_CharacterId; 
	private MapNodeManager 							m_NodeManager; 
	private List<ProgressionPropGroup>				m_PropGroups; 
	private SubMapCharacterTerrainDesaturation 		m_TerrianDesaturation; 
	private SubMapRain 								m_SubMapRain; 

	/// <summary>
	/// Holds the nodes a reveal must reach, and also the pending set for OnNodeProgressionUpdated,
	/// which removes each node as it reports; the final callbacks fire once it is empty.
	/// </summary>
	private List<MapNode> 							m_RevealTargets = new List<MapNode>(); 
	/// <summary>
	/// Nodes between the start node and the targets that the reveal passes through;
	/// GetAllNodesInReveal fills it.
	/// </summary>
	private List<MapNode>							m_NodesToReveal = new List<MapNode>(); 
	private MapNode 								m_RevealStartNode; 
	/// <summary>
	/// One-shot callback run when a reveal finishes; it is cleared before it is invoked, so the
	/// callback can set a new one without that being lost.
	/// </summary>
	private Action 									m_OnRevealDone; 
	/// <summary>
	/// One-shot callback from the UpdateProgression caller; it fires once all reveal targets have
	/// reported their progression update.
	/// </summary>
	private Action 									m_OnNodeProgressionUpdated; 

	/// <summary>
	/// Star total read once in Initialize; chest rewards whose star cost is at most this value show
	/// the available hint.
	/// </summary>
	private int 									m_TotalStars = -1; 
	
	private AudioClip[] 							m_ProgressionPropSFXList; 

	/// <summary>
	/// The garage node whose index matches the character's garage configuration; it stays null if
	/// none matches.
	/// </summary>
	private MapNode 								m_ActiveGarageNode;
    public MapNode ActiveGarageNode
    {
        get { return m_ActiveGarageNode; }
    }

    private MapNode 								m_PostGarageNode;
    public MapNode PostGarageNode
    {
        get { return m_PostGarageNode; }
    }
    
    private ParticleSystem                          m_RevealParticlePrefab;

	private List<MapNode> MapNodes
	{ 
		get { return m_NodeManager.MapNodes; }
	}

	void Awake()
	{
		// Prop groups are collected once here, so groups added to the hierarchy later are not
		// tracked.
		m_PropGroups 			    = new List<ProgressionPropGroup>(gameObject.GetComponentsInChildren<ProgressionPropGroup>()); 
		m_TerrianDesaturation 	    = gameObject.GetComponentInChildren<SubMapCharacterTerrainDesaturation>(); 

        // Loaded once and cloned per animated reveal in Reveal; if it is null, the reveal runs
        // without particles.
        m_RevealParticlePrefab      = Resources.Load<ParticleSystem>( SUBMAP_REVEAL_PARTICLE_RESOURCE_PATH );
	}

    void OnDestroy()
    {
		// Destroys immediately, because a coroutine waiting on the particles would stop along with
		// this component.
		SupplyDropRewardContext.ClearRampMaterial();
        DestroyLiveParticles( true );
    }

	public void Initialize( SubMapManager subMapMananger, MapNodeManager nodeManager, AudioClip[] audioClipList, SubMapRain rainScroller )
	{
		m_SubMapManager 		   = subMapMananger;
		m_CharacterId 			   = subMapMananger.Character;
		m_NodeManager 			   = nodeManager; 
		m_ProgressionPropSFXList   = audioClipList; 
		m_SubMapRain 		       = rainScroller; 

		m_TotalStars = AchievementManager.Instance.GetNumberOfStars();

        // Must run before InitializeRoughTerrain, which reads m_ActiveGarageNode and
        // m_PostGarageNode to build the garage rough patch.
        ActivateGarage();
        
		InitializeRoughTerrain();

		// The intro counts as seen only if the saved flag is set and a last played truck exists
		// for this character; otherwise the map starts in INTRO.
		bool introSeen = SaveManager.Instance.GetSubMapIntroSeen( m_CharacterId ) && 
						 SaveManager.Instance.GetLastPlayedTruck( m_CharacterId ).HasValue; 

		eProgressionState state = introSeen ? eProgressionState.INITIALIZE : eProgressionState.INTRO;

		UpdateProgression( state );
		UpdateGroundDesaturation( state );
	}

	public void UpdateProgression( eProgressionState progressionState, Action onDone = null )
	{
		// Clearing the reveal state here means each call starts fresh; any earlier onDone that has
		// not fired yet is replaced.
		m_OnNodeProgressionUpdated 	= onDone;
		m_RevealStartNode 			= null; 
		m_RevealTargets.Clear(); 
		m_NodesToReveal.Clear(); 

		MapNode.LevelInfo lastPlayedLevel = SaveManager.Instance.GetLastPlayedLevel( m_CharacterId ); 
		int numLevels = AchievementManager.Instance.GetNumberOfLevels( m_CharacterId );
		// With 10 levels, a last played index of 9 counts as last. This is compared against the
		// index alone, whatever the level type.
		bool isLevelIndexLast = lastPlayedLevel.Index == (numLevels - 1);		
		List<MapNode> nodesToUpdate = new List<MapNode>(); 

		// A chest as the last played level forces a full rebuild from saved completion, whatever
		// state was requested.
		if( lastPlayedLevel.Type == MapNode.eLevelType.CHEST )
		{
			//if last played level is chest , we need to set INITLIALIZE to reveal all nodes according to completion of levels 
			progressionState = eProgressionState.INITIALIZE;
		}

        switch( progressionState )
        {
		case eProgressionState.INTRO:
			{	
				// A null node list makes UpdateLevelNodeProgression process every map node.
				UpdateMapVisuals( progressionState, null, true );
				UpdatePropProgression( progressionState, true ); 
			} break; 

		case eProgressionState.INITIALIZE: 
			{	
				// Reveals every path that saved completion has reached, immediately, before the
				// icons are updated from those reveal states.
				InitialReveal(); 
	
				// Only nodes that carry a level type are passed, so plain path nodes keep whatever
				// state the reveal left them in.
				nodesToUpdate.AddRange( MapNodes.FindAll( n => n.LevelType != MapNode.eLevelType.NONE ) );
				UpdateMapVisuals( progressionState, nodesToUpdate, true ); 
				UpdatePropProgression( progressionState, true ); 
			} break; 

		case eProgressionState.REVEAL_FIRST: 
			{  
				m_RevealStartNode = m_NodeManager.GetStartNode(); 
				// Index -1 asks for the level nodes connected to the start of the map, i.e. the
				// first reachable levels.
				m_RevealTargets   = m_NodeManager.GetConnectedLevelNodes( MapNode.eLevelType.NORMAL, -1 ); 
				m_NodesToReveal   = m_NodeManager.GetAllNodesInReveal( m_RevealStartNode, m_RevealTargets ); 

				nodesToUpdate.Add( m_RevealStartNode ); 
				nodesToUpdate.AddRange( m_RevealTargets ); 

				// The icon update is deferred into the reveal callback so it sees the revealed
				// states; with an immediate reveal it runs synchronously inside Reveal.
				m_OnRevealDone = () => UpdateMapVisuals( progressionState, nodesToUpdate, true ); 
				Reveal( true ); 
				UpdatePropProgression( progressionState, true ); 
			} break; 

		case eProgressionState.REVEAL_NEW: 
			{
				// On the final level there is nothing further to reveal, so only the end node is
				// updated and the map completion telemetry is sent.
				if( !isLevelIndexLast )
				{
					m_RevealStartNode = m_NodeManager.GetLevelNodeByIndex( lastPlayedLevel.Type, lastPlayedLevel.Index ); 
					m_RevealTargets   = m_NodeManager.GetConnectedLevelNodes( lastPlayedLevel.Type, lastPlayedLevel.Index ); 
					m_NodesToReveal   = m_NodeManager.GetAllNodesInReveal( m_RevealStartNode, m_RevealTargets ); 

					nodesToUpdate.Add( m_RevealStartNode ); 
					nodesToUpdate.AddRange( m_RevealTargets ); 

					// Runs after the animated reveal, through OnNodeRevealed, once every target
					// has left the UNKNOWN and REVEALING states.
					m_OnRevealDone = () => UpdateMapVisuals( progressionState, nodesToUpdate ); 
					Reveal( false ); 
				}
				else
				{
					nodesToUpdate.Add( m_NodeManager.GetEndNode() );
					UpdateMapVisuals( progressionState, nodesToUpdate ); 

					Telemetry.SendTelemetryEvent( Telemetry.eCustomTelemetryEvents.MAP_COMPLETED, (string)m_CharacterId ); 
				}

				UpdatePropProgression( progressionState ); 
			} break; 

		case eProgressionState.POST_REVEAL:
			{
				// On the last level, the reveal is rebuilt from the previous index (e.g. 8 when
				// the last index is 9), since the final level has no outgoing reveal of its own.
				m_RevealStartNode = m_NodeManager.GetLevelNodeByIndex( lastPlayedLevel.Type, isLevelIndexLast ? lastPlayedLevel.Index - 1 : lastPlayedLevel.Index ); 
				m_RevealTargets   = m_NodeManager.GetConnectedLevelNodes( lastPlayedLevel.Type, isLevelIndexLast ? lastPlayedLevel.Index - 1 : lastPlayedLevel.Index ); 
				m_NodesToReveal   = m_NodeManager.GetAllNodesInReveal( m_RevealStartNode, m_RevealTargets ); 
     
				nodesToUpdate.Add( m_RevealStartNode ); 
				nodesToUpdate.AddRange( m_RevealTargets ); 

				m_OnRevealDone = () => UpdateMapVisuals( progressionState, nodesToUpdate, true ); 
				Reveal( true ); 

				UpdatePropProgression( progressionState, true ); 

                // If the garage is revealed but the node after it is still locked, the garage is
                // saved as the last played level and the same state runs again, so the path out of
                // the garage is revealed.
                if (ShouldRevealPostGarageNode())
                {
                    MapNode.LevelInfo postGarageLevel = new MapNode.LevelInfo(m_ActiveGarageNode.LevelType, m_ActiveGarageNode.LevelIndex); 
                    SaveManager.Instance.SetLastPlayedLevel(m_CharacterId, postGarageLevel); 

                    UpdateProgression(eProgressionState.POST_REVEAL); 
                }

			} break; 
        }
	}

	public void UpdateGroundDesaturation( eProgressionState progressionState )
	{
		MapNode.LevelInfo lastPlayedLevel = SaveManager.Instance.GetLastPlayedLevel( m_CharacterId );

		switch( progressionState )
		{
		case eProgressionState.INTRO: 
		{	
			// An index below 1 (the first level or none) keeps the intro terrain and rain without
			// a new-level effect.
			if( lastPlayedLevel.Index < 1 )
			{	
				UpdateFloorTerrian( progressionState, false ); 
				UpdateRain		  ( progressionState, false );
			}
			else
			{
				UpdateFloorTerrian( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) ); 
				UpdateRain		  ( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) );
			}

		} break; 

		// REVEAL_FIRST and POST_REVEAL have no case here, so terrain and rain are left unchanged
		// for them.
		case eProgressionState.INITIALIZE: 
		{
			UpdateFloorTerrian( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) ); 
			UpdateRain		  ( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) ); 
		} break; 

		case eProgressionState.REVEAL_NEW: 
		{
			UpdateFloorTerrian( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) ); 
			UpdateRain		  ( progressionState, ShouldLevelBeUpdated( m_CharacterId, lastPlayedLevel.Index ) ); 
		} break; 
		}
	}

	/// <summary>
	/// Only the first NORMAL node with the matching index is updated. If none matches, onDone is
	/// never called.
	/// </summary>
	public void UpdateStars( int levelIndex, Action onDone = null )
	{
		foreach( MapNode node in MapNodes )
		{
			if( node.LevelType == MapNode.eLevelType.NORMAL && node.LevelIndex == levelIndex )
			{
				node.UpdateStarCount( m_CharacterId, levelIndex, onDone ); 
				break; 
			}
		}
	}

	public void ResetProgression()
	{
		foreach( MapNode node in MapNodes )
		{
			node.ResetProgression( m_CharacterId ); 
		}

		UpdateProgression ( eProgressionState.INTRO ); 
		UpdateGroundDesaturation( eProgressionState.INTRO ); 
	}

    /// <summary>
    /// Snapshots every normal and garage icon's current state. ShouldLevelBeUpdated compares
    /// against this snapshot, so after it is saved a level no longer counts as newly completed.
    /// </summary>
    public void UpdatePreviousLevelStates()
    {
        foreach (MapNode node in MapNodes)
        {
            if (node.LevelType == MapNode.eLevelType.NORMAL || node.LevelType == MapNode.eLevelType.GARAGE )
            {
                AchievementManager.Instance.SetPreviousLevelState(m_CharacterId, node.LevelType, node.LevelIndex, node.LevelIcon.LevelState);
            }
        }
    }

	/// <summary>
	/// True only for a level that is complete now but was TO_DO in the saved snapshot, i.e.
	/// completed since the map last recorded it.
	/// </summary>
	public bool ShouldLevelBeUpdated( eCharacterId characterId, int levelIndex )
	{
        bool                  isComplete = AchievementManager.Instance.IsLevelComplete( characterId, levelIndex );
        LevelIcon.eLevelState prevState  = AchievementManager.Instance.GetPreviousLevelState( characterId, MapNode.eLevelType.NORMAL, levelIndex ); 
        
		return isComplete && prevState == LevelIcon.eLevelState.TO_DO; 
	}

	public bool IsAllFreeContentComplete()
	{
		foreach( eCharacterId strawberry in eCharacterId.STRAWBERRY.Values )
		{
			if( !IsFreeContentComplete( strawberry ) )
			{
				return false; 
			}
		}

		return true; 
	}

	/// <summary>
	/// For a free pack, every level must be completed. For a paid pack it returns true when the
	/// starter item is not free, or when the pre-garage content is already complete.
	/// </summary>
	public bool IsFreeContentComplete( eCharacterId character )
	{	
		bool freeContent = PackDefinition.Instance.IsPackFree( GenericFunctions.GetPackName( character ) ); 
		if( freeContent )
		{
			int numLevelsCompleted = AchievementManager.Instance.GetNumLevelsCompleted( character );
			int numLevels = AchievementManager.Instance.GetNumberOfLevels( character ); 

			return numLevelsCompleted >= numLevels; 
		}
		else
		{
			bool hasFreeStarterRewards  = PackDefinition.Instance.IsItemFree( GenericFunctions.GetStarterPackItemName( character ) );
			bool hasStarterRewards 		= SaveManager.Instance.GetPreGarageContentComplete( character ); 

			return !hasFreeStarterRewards || hasStarterRewards; 
		}
	}
    
    /// <summary>
    /// The garage must be past UNKNOWN (revealed in some form) while the node after it is still
    /// LOCKED.
    /// </summary>
    public bool ShouldRevealPostGarageNode()
    {
        return m_ActiveGarageNode != null && m_PostGarageNode != null &&
                  m_ActiveGarageNode.RevealState != MapNode.eRevealState.UNKNOWN &&
                  m_PostGarageNode.RevealState == MapNode.eRevealState.LOCKED;
    }

	/// <summary>
	/// Each inner list is the set of level nodes one rough path must pass through; the garage
	/// patch, if any, comes first.
	/// </summary>
	private List<List<MapNode.LevelInfo>> GetRoughPatchLevelInfos( eCharacterId characterId )
	{
		List<List<MapNode.LevelInfo>> patchLevels = new List<List<MapNode.LevelInfo>>(); 

        float garageRoughConfig = ConfigurationManager.Instance.GetFloatValue(GARAGE_ROUGHT_CONFIG, 0.0f);
        if( garageRoughConfig > 0.0f && m_ActiveGarageNode != null && m_PostGarageNode != null )
        {
            List<MapNode.LevelInfo>  garagePatch = new List<MapNode.LevelInfo>();
            garagePatch.Add( new MapNode.LevelInfo( m_ActiveGarageNode.LevelType, m_ActiveGarageNode.LevelIndex) );
            MapNode currentNode = m_PostGarageNode;
            // The float is compared with an int counter, so a value of 2.5 runs 3 steps. The walk
            // stops early when the current node does not lead to exactly one onward level, with
            // garages and chests not counted.
            for( int i = 0; i < garageRoughConfig; ++i )
            {
                garagePatch.Add( new MapNode.LevelInfo( currentNode.LevelType, currentNode.LevelIndex ) ); 
                List<MapNode> connectedNodes = m_NodeManager.GetConnectedLevelNodes( currentNode.LevelType, currentNode.LevelIndex );
                connectedNodes.RemoveAll( n => n.LevelType == MapNode.eLevelType.GARAGE || n.LevelType == MapNode.eLevelType.CHEST );
                if( connectedNodes.Count == 1 )
                {
                    currentNode = connectedNodes[0];
                }
                else
                {
                    break;
                }
            }
            patchLevels.Add( garagePatch );
        }
        
		// Each entry is read as dash-separated 1-based level numbers, e.g. "3-7" becomes normal
		// levels at indices 2 and 6.
		ArrayList roughConfigPatches = ConfigurationManager.Instance.GetObjectValue( string.Format( ROUGH_CONFIG_SUFFIX, characterId ), null ) as ArrayList; 
		if( roughConfigPatches != null )
		{	
			for( int i = 0; i < roughConfigPatches.Count; i++ )
			{
				string[] levelIndicies = roughConfigPatches[ i ].ToString().Split( new string[]{ "-" }, StringSplitOptions.RemoveEmptyEntries ); 
				if( levelIndicies != null && levelIndicies.Length > 0 )
				{
					List<MapNode.LevelInfo> patchInfos = new List<MapNode.LevelInfo>(); 
					for( int j = 0; j < levelIndicies.Length; j++ )
					{	
						int levelIndexParse = 0; 
						if( int.TryParse( levelIndicies[ j ].Trim(), out levelIndexParse ) )
						{
							// Numbers outside 1..level count are skipped and the rest of the patch
							// is kept.
							if( levelIndexParse > 0 && levelIndexParse <= AchievementManager.Instance.GetNumberOfLevels( characterId ) )
							{
								 patchInfos.Add( new MapNode.LevelInfo( MapNode.eLevelType.NORMAL, levelIndexParse - 1 ) ); 
							}
						}
						else
						{
							// Any token that is not a number discards the whole patch, so "3-x"
							// adds nothing.
							patchInfos.Clear(); 
							break; 
						}
					}

					if( patchInfos.Count > 0 )
					{
						patchLevels.Add( patchInfos ); 
					}
				}
			}
		}

		return patchLevels; 
	}

	private void InitializeRoughTerrain()
	{
		List<List<MapNode.LevelInfo>> roughPatches = GetRoughPatchLevelInfos( m_CharacterId ); 

		foreach( List<MapNode.LevelInfo> patchInfos in roughPatches )
		{	
			// The node manager resolves the listed levels into a path of map nodes, ordered from
			// one end to the other.
			List<MapNode> roughPatch = m_NodeManager.GetPathContainingNodes( patchInfos ); 
			InitializeRoughPatch( roughPatch ); 
		} 
	}

	private void InitializeRoughPatch( List<MapNode> roughPatch )
	{
		if( roughPatch != null && roughPatch.Count > 0 )
		{
			// Only interior nodes become rough; the two end nodes instead get a bleed. With one or
			// two nodes the loops do nothing, and a single node gets its bleed activated twice.
			for( int i = 1; i < roughPatch.Count - 1; i++ )
			{
				roughPatch[ i ].IsRough = true; 
			}

			for( int i = 1; i < roughPatch.Count - 1; i++ )
			{
				// An interior node with more than two neighbours sits where the path branches, so
				// the branch piece is activated there.
				if( roughPatch[ i ].NumNeighbors > 2 )
				{
					roughPatch[ i ].ActivateRoughBranch(); 
				}
			}

			roughPatch[  0 				   ].ActivateRoughBleed(); 
			roughPatch[ roughPatch.Count - 1 ].ActivateRoughBleed(); 
		}
		else
		{
			Debug.LogError( "Could not find a valid path for the specified rough patch. No rough patch activated." ); 
			return;
		}
	}

	private void ActivateGarage()
	{
		// The configuration stores a 1-based garage number, so 2 selects index 1; the default 0
		// becomes -1.
		int garageIndex = ConfigurationManager.Instance.GetIntValue( string.Format( GARAGE_CONFIG_SUFFIX, m_CharacterId ), 0 ) - 1;

		foreach( MapNode node in MapNodes )
		{
			if( node.LevelType == MapNode.eLevelType.GARAGE && node.LevelIcon is GarageLevelIcon )
			{
				GarageLevelIcon garageLevel = node.LevelIcon as GarageLevelIcon; 
				// Read inside the loop for every garage. SetEnabled's second argument is true
				// unless an upgrade was bought and its refresh has already been seen.
				bool purchaseRefreshSeen 	= GenericFunctions.HasPurchasedUpgrade( m_CharacterId ) && SaveManager.Instance.GetSubMapPurchaseRefreshSeen( m_CharacterId ); 
				if( node.LevelIndex == garageIndex )
				{
					garageLevel.SetEnabled( true, !purchaseRefreshSeen ); 
                    m_ActiveGarageNode = node;
                    m_PostGarageNode = m_NodeManager.GetPostGarageNode( m_ActiveGarageNode, true );
				}
				else
				{
					garageLevel.SetEnabled( false, false ); 
				}
			}
		}

		ActivateGarageProps( garageIndex );
	}

    private void ActivateGarageProps(int activeGarageIndex)
    {
        GarageProgressionPropGroup[] propGroups = GetComponentsInChildren<GarageProgressionPropGroup>();
        if ( propGroups != null )
        {
            foreach( GarageProgressionPropGroup group in propGroups )
            {
                // ActivateProps gets true for every group except the one tied to the active garage
                // index.
                group.ActivateProps(group.GarageIndex != activeGarageIndex);
            }
        }
    }
    
	private void InitialReveal()
	{	
		// The first reveal starts from the map's start node with m_NodesToReveal still holding the
		// empty list that UpdateProgression cleared.
		m_RevealTargets   = m_NodeManager.GetConnectedLevelNodes( MapNode.eLevelType.NORMAL, -1 ); 
		m_RevealStartNode = m_NodeManager.GetStartNode(); 

		Reveal( true ); 

		int numLevels = AchievementManager.Instance.GetNumberOfLevels( m_CharacterId );

		// Each level whose saved state is COMPLETE reveals its onward paths in turn, rebuilding
		// the whole network of progress without animation.
		for( int i = 0; i < numLevels; i++ )
		{
			if( AchievementManager.Instance.GetPreviousLevelState( m_CharacterId, MapNode.eLevelType.NORMAL, i ) == LevelIcon.eLevelState.COMPLETE )
			{
				m_RevealStartNode = m_NodeManager.GetLevelNodeByIndex( MapNode.eLevelType.NORMAL, i ); 
				m_RevealTargets   = m_NodeManager.GetConnectedLevelNodes( MapNode.eLevelType.NORMAL, i ); 
				m_NodesToReveal   = m_NodeManager.GetAllNodesInReveal( m_RevealStartNode, m_RevealTargets ); 
				Reveal( true ); 
			}
		}

		// The garage pass below checks garage indices 0 and 1 only.
		numLevels = 2; 

		for( int i = 0; i < numLevels; i++ )
		{
			if( AchievementManager.Instance.GetPreviousLevelState( m_CharacterId, MapNode.eLevelType.GARAGE, i ) != LevelIcon.eLevelState.LOCKED ) 
			{
				m_RevealStartNode  = m_NodeManager.GetLevelNodeByIndex( MapNode.eLevelType.GARAGE, i ); 
				// Garages that are not locked are revealed only if their icon is active, i.e. the
				// garage enabled by ActivateGarage.
				if( m_RevealStartNode.LevelIcon is GarageLevelIcon && ( m_RevealStartNode.LevelIcon as GarageLevelIcon ).IsActive )
				{
					m_RevealTargets    = m_NodeManager.GetConnectedLevelNodes( MapNode.eLevelType.GARAGE, i ); 
					m_NodesToReveal    = m_NodeManager.GetAllNodesInReveal( m_RevealStartNode, m_RevealTargets ); 

					Reveal( true ); 

					// Targets already completed are shown fully revealed rather than left at the
					// partial state a reveal gives them.
					foreach( MapNode node in m_RevealTargets ) 
					{
						if( AchievementManager.Instance.GetPreviousLevelState( m_CharacterId, node.LevelType, node.LevelIndex ) == LevelIcon.eLevelState.COMPLETE )
						{
							node.SetFullyRevealed(); 
						}
					}
				}
			}
		}
	}

	private void Reveal( bool immediate )
	{
		// The start node supplies the side its reveal begins from, and the same value is used for
		// both immediate and animated reveals.
		MapNode.eNeighborPositions startPosition = m_RevealStartNode.CurrentRevealStartPosition; 
        
        if (immediate)
        {
			m_RevealStartNode.RevealImmediate( startPosition, m_RevealTargets, m_NodesToReveal ); 

			if( m_OnRevealDone != null )
			{	
				Action onRevealDone	= m_OnRevealDone; 
				m_OnRevealDone		= null; 
				onRevealDone();
			}
        }
        else
        {
            // The looping path sound starts only if it is not already playing and the terrain is
            // not running its own reveal, so overlapping reveals share one loop.
            if (!AudioManager.Instance.IsLoopingSFXPlaying(PATH_REVEAL_SFX_TAG) && !m_TerrianDesaturation.IsRevealing)
            {
                AudioManager.Instance.PlayLoopingSFX(PATH_REVEAL_SFX_TAG, "SSCICI_RM_PathReveal_START", "SSCICI_RM_PathReveal_LOOP", "SSCICI_RM_PathReveal_END");
            }

            ParticleSystem particlePrefab = null;
            if( m_RevealParticlePrefab != null )
            {
                // Each animated reveal gets its own particle clone parented here. The clones are
                // cleaned up through MapNode.LiveParticles in DestroyLiveParticles.
                particlePrefab = Instantiate( m_RevealParticlePrefab );
                particlePrefab.transform.parent = transform;
            }

			m_RevealStartNode.Reveal ( startPosition, m_RevealTargets, m_NodesToReveal, NODE_REVEAL_TIME, particlePrefab, OnNodeRevealed ); 
        }
	}

	private void OnNodeRevealed()
	{
		// Called as each part of the reveal finishes; the completion steps run only once no target
		// is still UNKNOWN or REVEALING.
		List<MapNode> nodesRevealing = m_RevealTargets.FindAll( t => t.RevealState == MapNode.eRevealState.UNKNOWN || t.RevealState == MapNode.eRevealState.REVEALING ); 
		if( nodesRevealing == null || nodesRevealing.Count == 0 )
		{
			if( m_OnRevealDone != null )
			{
                if (AudioManager.Instance.IsLoopingSFXPlaying(PATH_REVEAL_SFX_TAG))
                {
                    AudioManager.Instance.StopLoopingSFX(PATH_REVEAL_SFX_TAG);
                }

                Action onRevealDone	= m_OnRevealDone; 
				m_OnRevealDone		= null; 
				onRevealDone(); 
                // Waits for the particles to finish instead of destroying them at once, so they
                // are not cut off mid-effect.
                DestroyLiveParticles(false);
			}
		}
	}

	private void UpdateMapVisuals( eProgressionState progressionState, List<MapNode> nodesToUpdate = null, bool immediate = false )
	{
		UpdateLevelNodeProgression( progressionState, nodesToUpdate, immediate ); 
	}

	private void UpdateLevelNodeProgression( eProgressionState progressionState, List<MapNode> nodesToUpdate, bool immediate = false )
	{
		if( nodesToUpdate == null )
		{
			nodesToUpdate = MapNodes; 
		}

		foreach( MapNode node in nodesToUpdate )
		{	
			// A NORMAL node still UNKNOWN fails this test and also the GARAGE and CHEST tests, so
			// it ends up LOCKED in the final branch.
			if( node.LevelType == MapNode.eLevelType.NORMAL && node.RevealState != MapNode.eRevealState.UNKNOWN )
			{
				// INITIALIZE restores the saved snapshot state; other states derive it: partially
				// revealed and not complete gives TO_DO, anything else gives COMPLETE.
				if( progressionState == eProgressionState.INITIALIZE )
				{
					LevelIcon.eLevelState prevState = AchievementManager.Instance.GetPreviousLevelState( m_CharacterId, MapNode.eLevelType.NORMAL, node.LevelIndex ); 

					node.UpdateProgression( m_CharacterId, prevState, immediate, () => OnNodeProgressionUpdated( progressionState, node ) ); 

					if( prevState == LevelIcon.eLevelState.COMPLETE ) 
					{
						// With immediate set, UpdateRewards also marks undelivered supply drops as
						// delivered.
						UpdateRewards( node.LevelIndex, immediate ); 
					}
				}
				else if( node.RevealState == MapNode.eRevealState.PARTIAL && !AchievementManager.Instance.IsLevelComplete( m_CharacterId, node.LevelIndex ) )	 
				{
					node.UpdateProgression( m_CharacterId, LevelIcon.eLevelState.TO_DO, immediate, () => OnNodeProgressionUpdated( progressionState, node ) );
				} 
				else
				{
					node.UpdateProgression( m_CharacterId, LevelIcon.eLevelState.COMPLETE, immediate, () => OnNodeProgressionUpdated( progressionState, node ) );

					UpdateRewards( node.LevelIndex, immediate ); 
				}
			}
			else if( node.LevelType == MapNode.eLevelType.GARAGE )
			{
				LevelIcon.eLevelState prevState = AchievementManager.Instance.GetPreviousLevelState( m_CharacterId, MapNode.eLevelType.GARAGE, node.LevelIndex ); 
				if( progressionState == eProgressionState.INITIALIZE)
				{
					node.UpdateProgression( m_CharacterId, prevState, immediate, () => OnNodeProgressionUpdated( progressionState, node ) );
				}
				else
				{
					// A partially revealed garage shows TO_DO; otherwise it keeps its saved
					// previous state.
					LevelIcon.eLevelState state = node.RevealState == MapNode.eRevealState.PARTIAL ? LevelIcon.eLevelState.TO_DO : prevState; 
					node.UpdateProgression( m_CharacterId, state, immediate, () => OnNodeProgressionUpdated( progressionState, node ) );
				}


			}
            else if (node.LevelType == MapNode.eLevelType.CHEST)
            {
                // No callback is passed, so the completion step is called directly right after.
                node.UpdateProgression(m_CharacterId, LevelIcon.eLevelState.TO_DO, immediate, null);
                OnNodeProgressionUpdated( progressionState, node );
            }
			else
			{
				node.UpdateProgression( m_CharacterId, LevelIcon.eLevelState.LOCKED, immediate, () => OnNodeProgressionUpdated( progressionState, node ) );
			}
		}
	}

	/// <summary>
	/// Each report removes its node from the pending targets. If the targets were empty from the
	/// start, as in INTRO, every report meets the empty check, but onDone still fires only once
	/// because it is cleared first.
	/// </summary>
	private void OnNodeProgressionUpdated( eProgressionState progressionState, MapNode node )
	{
		if( m_RevealTargets != null )
		{
			m_RevealTargets.Remove( node ); 
		}

		if( m_RevealTargets == null || m_RevealTargets.Count == 0 ) 
		{
			// During INITIALIZE the snapshot is left alone, so levels newly completed since the
			// last save still count as new for the later REVEAL_NEW.
			if( progressionState != eProgressionState.INITIALIZE )   
			{
				UpdatePreviousLevelStates(); 
			}	

			if( m_OnNodeProgressionUpdated != null )
			{
				Action onDone 				= m_OnNodeProgressionUpdated; 
				m_OnNodeProgressionUpdated 	= null; 
				onDone(); 
			}	
		}
	}

	private void UpdatePropProgression( eProgressionState progressionState, bool immediate = false )
	{
		foreach( ProgressionPropGroup group in m_PropGroups )
		{
			bool levelShouldBeUpdated		 = ShouldLevelBeUpdated( m_CharacterId, group.LevelIndex ); 

			// On INITIALIZE, props for a newly completed level stay hidden; otherwise any
			// completed level shows its props.
			if( levelShouldBeUpdated && progressionState == eProgressionState.INITIALIZE )
			{
				group.HideProps(); 
			}
			else if( AchievementManager.Instance.IsLevelComplete( m_CharacterId, group.LevelIndex ) )
			{	
				group.RevealProps( m_ProgressionPropSFXList, immediate ); 
			}
			else
			{
				group.HideProps(); 
			}
		}
	}

	private void UpdateFloorTerrian( eProgressionState progressionState, bool newLevelToReveal )
	{
		if( m_TerrianDesaturation != null )
		{
			m_TerrianDesaturation.SetTerrian( progressionState, newLevelToReveal ); 
		}
	}

	private void UpdateRain( eProgressionState progressionState, bool newLevelToReveal )
	{
		if( m_SubMapRain != null )
		{
			m_SubMapRain.SetRain( progressionState, newLevelToReveal ); 
		}
	}

	/// <summary>
	/// Supply drops are only placed once delivered and only for this character; crates whose
	/// achievement is already complete are not placed again, and an icon that already holds a
	/// reward is skipped.
	/// </summary>
	private void UpdateRewards( int levelIndex, bool immediate = false )
	{
		List<RewardInfo> rewards = AchievementManager.Instance.GetRewardInfoForCharacterLevel( m_CharacterId, levelIndex ); 

		foreach( RewardInfo reward in rewards )
		{
			if( reward is SupplyDropRewardInfo )
			{
				SupplyDropRewardInfo supplyDrop = reward as SupplyDropRewardInfo; 
				// Delivery and chest cost assignment happen only for immediate updates, i.e. when
				// the map is rebuilt without animation.
				if( immediate && !supplyDrop.HasBeenDelivered )
				{
					supplyDrop.HasBeenDelivered = true; 

					if( supplyDrop is ChestRewardInfo )
					{
						AchievementManager.Instance.AssignChestRewardCost( supplyDrop as ChestRewardInfo );
					}
				}

				if( supplyDrop.HasBeenDelivered && supplyDrop.Character == m_CharacterId )
				{
					LevelIcon level = m_NodeManager.GetLevelIconForReward( reward, m_CharacterId ); 
					if( level != null && level.Reward == null )
					{
						if( supplyDrop is CrateRewardInfo )
						{
							if( !supplyDrop.Achievement.IsCompleted )
							{
								LoadAndAssignReward( level, supplyDrop ); 
							}
						}
						else
						{
							LoadAndAssignReward( level, supplyDrop ); 
						}
					}
				}	
			}

			if( reward is MonumentRewardInfo )
			{
				MonumentRewardInfo monument = reward as MonumentRewardInfo; 
				// Immediate updates mark the monument as revealed and its achievement as complete.
				if( immediate && !monument.HasBeenRevealed )
				{
					monument.HasBeenRevealed 	 = true; 
					monument.Achievement.IsCompleted = true; 
				}
			}
		}
	}

	private void LoadAndAssignReward( LevelIcon level, RewardInfo rewardInfo )
	{
		string rewardTypeString 			 = rewardInfo is ChestRewardInfo ? "Chest" : "Crate"; 
		SupplyDropRewardContext rewardContext = Instantiate( Resources.Load<SupplyDropRewardContext>( string.Format( REWARD_PREFAB_PATH, rewardTypeString ) ) ); 
		if( rewardContext != null )
		{	
			level.SetReward( rewardContext ); 
			rewardContext.Initialize( m_SubMapManager, rewardInfo, level ); 
			if( level is ChestLevelIcon )
			{
				( level as ChestLevelIcon ).SetFlagCount( rewardContext ); 
				( level as ChestLevelIcon ).ShowFlag( !rewardInfo.Achievement.IsCompleted ); 
			}

			rewardContext.PlayVFXHint(); 
			// E.g. a chest costing 30 stars shows the available hint when m_TotalStars is 42, and
			// does not when it is 25.
			if( rewardInfo is ChestRewardInfo && (rewardInfo as ChestRewardInfo).StarCost <= m_TotalStars )
			{
				rewardContext.PlayAvailableHint(); 
			}
		}
	}

    /// <summary>
    /// Non-immediate destruction polls in a coroutine until no live particle is still alive, then
    /// destroys them; immediate destruction happens now.
    /// </summary>
    public void DestroyLiveParticles(bool immediate = true)
    {
        if (!immediate)
        {
            StartCoroutine(WaitForParticlesToFinish());
        }
        else
        {
            DestroyAndClearParticles();
        }
        
    }

    private IEnumerator WaitForParticlesToFinish()
    {
        // Checked once per frame until every particle in the shared static list has finished.
        while (MapNode.LiveParticles.Any(p => p.IsAlive()))
        {
            yield return null;
        }
        DestroyAndClearParticles();
    }

    private void DestroyAndClearParticles()
    {
        // Null entries are skipped, because a particle's object may already be gone. The shared
        // list is cleared afterwards, whatever its contents were.
        for (int i = 0; i < MapNode.LiveParticles.Count; ++i)
        {
            if (MapNode.LiveParticles[i] != null)
            {
                Destroy(MapNode.LiveParticles[i].gameObject);
            }
        }
        MapNode.LiveParticles.Clear();
    }

}
