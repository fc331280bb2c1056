using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles all node and path lookups for SubMapManager.
/// </summary>

public class MapNodeManager
{
	/// <summary>
	/// World units along x. On screen, the scroll target keeps this much margin.
	/// </summary>
	private const float REVEAL_POSITION_SCROLL_BUFFER = 160f;

	private SubMapPathFinder m_PathFinder = new SubMapPathFinder();
	private List<MapNode> m_MapNodes;
	private Dictionary<MapNode.eLevelType, List<MapNode>> m_SortedLevelNodes;

	/// Constructor for MapNodeManager
	public MapNodeManager(List<MapNode> nodes)
	{
		// The list is kept by reference. Nodes added to it later are not in the sorted groups
		// built below.
		m_MapNodes = nodes;
		InitializeSortedLevelNodes();
	}

	#region public methods

	/// <summary>
	/// Gets the map nodes.
	/// </summary>
	/// <value>The map nodes.</value>
	public List<MapNode> MapNodes
	{
		get
		{
			return m_MapNodes;
		}
	}

	/// <summary>
	/// Gets the start node for world.
	/// </summary>
	/// <returns>The start node.</returns>
	public MapNode GetStartNode()
	{
		// The first START node in list order wins. Without one, the first node is returned, which
		// throws on an empty list.
		foreach (MapNode node in m_MapNodes)
		{
			if (node.NodeType == MapNode.eNodeType.START)
			{
				return node;
			}
		}
		Debug.LogError("No start node found, returning first node");
		return m_MapNodes[0];
	}

	/// <summary>
	/// Get the final node on the map
	/// </summary>
	public MapNode GetEndNode()
	{
		foreach (MapNode node in m_MapNodes)
		{
			if (node.NodeType == MapNode.eNodeType.END)
			{
				return node;
			}
		}
		Debug.LogError("No end node found, returning first node");
		return m_MapNodes[0];
	}

	/// <summary>
	/// Gets the map node based on its index within levels
	/// </summary>
	/// <returns>The level node by index.</returns>
	/// <param name="type">Type of node, i.e NORMAL, CHEST or GARAGE.</param>
	/// <param name="index">Level index associated with node.</param>
	public MapNode GetLevelNodeByIndex(MapNode.eLevelType type, int index)
	{
		if (index < 0)
		{
			Debug.LogWarning("No level node with index " + index + ". Returning base-truck start node");
			return GetStartNode();
		}
		if (m_SortedLevelNodes.ContainsKey(type) && m_SortedLevelNodes[type].Count > index)
		{
			MapNode node = m_SortedLevelNodes[type][index];
			// A list position must equal its LevelIndex. With a gap such as 0, 1, 3, position 2
			// holds index 3, so index 2 and every later one fall back to the start node.
			if (node.LevelIndex != index)
			{
				Debug.LogError("Sorted node list is invalid, as the node at index " + index + " in the sorted list does not have this index. \nCheck that your submap is not missing any levels. \nReturning base-truck start node.");
				return GetStartNode();
			}
			else
			{
				return m_SortedLevelNodes[type][index];
			}
		}
		Debug.LogError("No node of type " + type + " with index " + index + " found. Returning base-truck start node.");
		return GetStartNode();
	}

	/// <summary>
	/// Returns the position of the start node
	/// </summary>
	public Vector3 GetStartNodePosition()
	{
		return GetStartNode().transform.position;
	}

	/// <summary>
	/// Returns the position of the end node
	/// </summary>
	public Vector3 GetEndNodePosition()
	{
		return GetEndNode().transform.position;
	}

	/// <summary>
	/// Returns the position of the node of the specified type and level index.
	/// </summary>
	public Vector3 GetNodePosition(MapNode.eLevelType type, int levelIndex)
	{
		return GetLevelNodeByIndex(type, levelIndex).transform.position;
	}

	/// <summary>
	/// Returns the LevelIcon on the NORMAL MapNode at the specified index
	/// </summary>
	/// <returns>The LevelIcon on the map node at the given index.</returns>
	public LevelIcon GetLevelIconAtIndex(int levelIndex)
	{
		return GetLevelNodeByIndex(MapNode.eLevelType.NORMAL, levelIndex).LevelIcon;
	}

	/// <summary>
	/// Returns the appropriate level icon for the given reward.
	/// </summary>
	/// <param name="reward">Reward.</param>  
	public LevelIcon GetLevelIconForReward(RewardInfo reward, eCharacterId character)
	{
		if (reward is CrateRewardInfo)
		{
			// DestinationNumber counts from 1, so destination 1 maps to NORMAL node 0.
			return GetLevelNodeByIndex(MapNode.eLevelType.NORMAL, reward.Trigger.DestinationNumber - 1).LevelIcon;
		}
		else if (reward is ChestRewardInfo)
		{
			int index = AchievementManager.Instance.GetChestRewardIndex(character, reward as ChestRewardInfo);
			return GetLevelNodeByIndex(MapNode.eLevelType.CHEST, index).LevelIcon;
		}
		else
		{
			Debug.LogError("No level icon could be found for reward.");
			return null;
		}
	}

	/// <summary>
	/// Finds paths to nodes of the opposite type 
	/// </summary>
	/// <returns>The connected level nodes.</returns>
	/// <param name="type">LevelType of the node to search from.</param>
	/// <param name="levelIndex">Level index of the start node.</param>
	public List<MapNode> GetConnectedLevelNodes(MapNode.eLevelType type, int levelIndex)
	{
		// A negative index searches from the start node without the warning GetLevelNodeByIndex
		// would log.
		MapNode startNode = levelIndex >= 0 ? GetLevelNodeByIndex(type, levelIndex) : GetStartNode();
		return m_PathFinder.FindNextLevelsToReveal(startNode);
	}

	public List<MapNode> GetAllNodesInReveal(MapNode startNode, List<MapNode> revealTargets)
	{
		List<MapNode> outList = new List<MapNode>();
		foreach (MapNode node in revealTargets)
		{
			// Paths are appended in order. A node shared by several paths appears once per path.
			outList.AddRange(m_PathFinder.Search(startNode, node));
		}
		return outList;
	}

	/// <summary>
	/// Gets the next unplayed level.
	/// </summary>
	/// <returns>The next unplayed level.</returns>
	public MapNode GetNextUnplayedLevel()
	{
		List<MapNode> unplayedLevels = m_MapNodes.FindAll(n => n.LevelType == MapNode.eLevelType.NORMAL && n.LevelIcon.LevelState == LevelIcon.eLevelState.TO_DO);
		if (unplayedLevels.Count > 0)
		{
			// The NORMAL TO_DO node with the lowest LevelIndex. Every NORMAL node must have a
			// LevelIcon.
			return unplayedLevels.OrderBy(n => n.LevelIndex).FirstOrDefault();
		}
		Debug.LogWarning("No unplayed levels found");
		return null;
	}

	/// <summary>
	/// Changes the transparency of the locked paths.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void ChangeLockedPathTransparency(float alpha)
	{
		if (m_MapNodes.Count > 0)
		{
			// The call goes to the first node in the list, which need not be the START node.
			MapNode startNode = m_MapNodes[0];
			startNode.ChangeLockedPathTransparency(alpha);
		}
	}

	/// <summary>
	/// Gets the list of nodes between all of the nodes in nodeInfos.
	/// </summary>
	/// <param name="nodeInfos">A list input containing all of the nodes of interest.</param>
	public List<MapNode> GetPathContainingNodes(List<MapNode.LevelInfo> nodeInfos)
	{
		// At least two entries are needed. The first is the search start, the last is its end, and
		// every entry, including both ends, must lie on the path.
		if (nodeInfos.Count > 1)
		{
			MapNode startNode = GetLevelNodeByIndex(nodeInfos[0].Type, nodeInfos[0].Index);
			MapNode endNode = GetLevelNodeByIndex(nodeInfos[nodeInfos.Count - 1].Type, nodeInfos[nodeInfos.Count - 1].Index);
			List<MapNode> includedNodes = new List<MapNode>();
			for (int i = 0; i < nodeInfos.Count; i++)
			{
				includedNodes.Add(GetLevelNodeByIndex(nodeInfos[i].Type, nodeInfos[i].Index));
			}

			return m_PathFinder.Search(startNode, endNode, includedNodes);
		}

		Debug.LogWarning("Not enough nodes to perform a path search, returning null");
		return null;
	}

	/// <summary>
	/// Gets the node post garage upgrade.
	/// </summary>
	/// <returns>The post garage node.</returns>
	/// <param name="garageNode">Garage node.</param>
	/// <param name="truckUpgraded">If set to <c>true</c> truck upgraded.</param>
	public MapNode GetPostGarageNode(MapNode garageNode, bool truckUpgraded)
	{
		List<MapNode> garageNodePath = GetConnectedLevelNodes(garageNode.LevelType, garageNode.LevelIndex);
		MapNode postGarageNode = garageNode;
		// Upgraded picks the connected node with the highest LevelIndex, otherwise the lowest.
		// Ties keep the first found, and an empty result returns garageNode itself.
		int maxLevelIndex = int.MinValue;
		int minLevelIndex = int.MaxValue;
		foreach (MapNode node in garageNodePath)
		{
			if (truckUpgraded)
			{
				if (node.LevelIndex > maxLevelIndex)
				{
					postGarageNode = node;
					maxLevelIndex = postGarageNode.LevelIndex;
				}
			}
			else if (node.LevelIndex < minLevelIndex)
			{
				postGarageNode = node;
				minLevelIndex = postGarageNode.LevelIndex;
			}
		}
		return postGarageNode;
	}

	/// <summary>
	/// Gets the position the camera should scroll to, to reveal new map nodes from the given node.
	/// </summary>
	/// <param name="currentNode">Current node.</param>
	public Vector3 GetRevealPosition(MapNode currentNode)
	{
		List<MapNode> revealNodes = GetConnectedLevelNodes(currentNode.LevelType, currentNode.LevelIndex);
		// Scrolls only when none of the reveal nodes is visible.
		if (revealNodes.Count > 0 && !revealNodes.Any(node => IsPositionOnScreen(node.transform.position)))
		{

			Vector3 orgCamPos = CameraManager.Instance.MainCamera.transform.position;
			// orthographicSize is half the view height, so size 384 at aspect 1.5 gives a width of
			// 1152.
			float orthoWidth = CameraManager.Instance.MainCamera.orthographicSize * 2 * CameraManager.Instance.MainCamera.aspect;
			float leftEdge = orgCamPos.x + (-orthoWidth / 2);
			float rightEdge = orgCamPos.x + (orthoWidth / 2);

			// Equals half the width minus the buffer (576 - 160 = 416). After the largest scroll,
			// the old camera x stays 160 units inside the new left edge.
			float maxXScroll = orgCamPos.x - (leftEdge + REVEAL_POSITION_SCROLL_BUFFER);
			// Starting at the camera x means an off-screen node to the left never raises the
			// target.
			float farthestRevealXPos = orgCamPos.x;
			foreach (MapNode node in revealNodes)
			{
				if (!IsPositionOnScreen(node.transform.position))
				{
					if (node.transform.position.x > farthestRevealXPos)
					{
						farthestRevealXPos = node.transform.position.x;
					}
				}
			}

			// With the camera at x 0 (right edge 576) and the farthest node at 900: 900 - 576 +
			// 160 = 484, capped to 416.
			float desiredScrollAmount = (farthestRevealXPos - rightEdge) + REVEAL_POSITION_SCROLL_BUFFER;
			desiredScrollAmount = Mathf.Min(desiredScrollAmount, maxXScroll);

			// y and z are set to 0 here, while the no-scroll branch keeps the camera's own y and
			// z.
			return new Vector3(orgCamPos.x + desiredScrollAmount, 0, 0);
		}
		return CameraManager.Instance.MainCamera.transform.position;
	}

	#endregion

	/// <summary>
	/// Groups the level nodes by level type and sorts each group by level index.
	/// </summary>
	private void InitializeSortedLevelNodes()
	{
		m_SortedLevelNodes = new Dictionary<MapNode.eLevelType, List<MapNode>>();
		foreach (MapNode node in m_MapNodes)
		{
			if (node.LevelType != MapNode.eLevelType.NO_LEVEL)
			{
				if (!m_SortedLevelNodes.ContainsKey(node.LevelType))
				{
					m_SortedLevelNodes.Add(node.LevelType, new List<MapNode>());
				}
				m_SortedLevelNodes[node.LevelType].Add(node);
			}
		}


		foreach (List<MapNode> sortedNodeList in m_SortedLevelNodes.Values)
		{
			// Each level type's list is ordered by MapNode.CompareMapNodesByLevel. NO_LEVEL nodes
			// were excluded above.
			sortedNodeList.Sort(MapNode.CompareMapNodesByLevel);
		}

	}

	/// <summary>
	/// Determines whether the given position is on screen.
	/// </summary>
	/// <returns><c>true</c> if is position on screen the specified position; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	private bool IsPositionOnScreen(Vector3 position)
	{
		Vector3 camPos = CameraManager.Instance.MainCamera.transform.position;
		float orthoWidth = CameraManager.Instance.MainCamera.orthographicSize * 2 * CameraManager.Instance.MainCamera.aspect;
		float leftEdge = camPos.x + (-orthoWidth / 2);
		float rightEdge = camPos.x + (orthoWidth / 2);

		// Only x is tested. The comparisons are strict, so a node exactly on an edge counts as off
		// screen.
		return leftEdge < position.x && position.x < rightEdge;
	}
}
