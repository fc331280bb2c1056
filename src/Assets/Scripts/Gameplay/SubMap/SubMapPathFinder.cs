using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles calculation of paths between map nodes.
/// </summary>
public class SubMapPathFinder
{

	#region members

	private PathNode m_Start;
	private PathNode m_Target;
	private List<MapNode> m_Included;

	private bool m_IncludeLocked = true;
	private bool m_IncludeRough = true;


	private List<PathNode> m_OpenList = new List<PathNode>();
	private List<PathNode> m_ClosedList = new List<PathNode>();
	private List<PathNode> m_ConnectedLevelNodes = new List<PathNode>();


	#endregion

	#region public methods

	/// <summary>
	/// Searches between the start and target node and returns a list of MapNodes between them (if a path exists).
	/// </summary>
	/// <returns>The found path.</returns>
	/// <param name="start">Start.</param>
	/// <param name="target">Target.</param>
	/// <param name="includedLevelNodes">Included Map Nodes that the path must ensure it intersects with.</param>
	public List<MapNode> Search(MapNode start, MapNode target, List<MapNode> includedLevelNodes = null, bool includeLocked = true, bool includeRough = true)
	{
		Reset();

		m_Start = new PathNode(start, 0f, Vector3.Distance(start.transform.position, target.transform.position));
		m_Target = new PathNode(target, 0f, 0f);
		m_Included = includedLevelNodes;
		m_IncludeLocked = includeLocked;
		m_IncludeRough = includeRough;

		List<MapNode> outPath = new List<MapNode>();
		m_OpenList.Add(m_Start);
		bool pathFound = FindPath();
		if (pathFound)
		{
			outPath.Insert(0, m_Target.MapNode);
			PathNode prev = m_Target;
			while (prev != null && prev != m_Start)
			{
				prev = prev.PreviousPathNode;
				if (prev != null && prev.MapNode != null)
				{
					outPath.Insert(0, prev.MapNode);
				}
			}
		}

		return outPath;
	}

	/// <summary>
	/// Gets the next source or garage type MapNode to reveal from the given start node.
	/// </summary>
	/// <returns>The next locked level node.</returns>
	/// <param name="start">Start.</param>
	public List<MapNode> FindNextLevelsToReveal(MapNode start)
	{
		Reset();
		m_Start = new PathNode(start, 0f, Vector3.Distance(start.transform.position, start.transform.position));
		m_Target = m_Start;

		m_ClosedList.Add(m_Start);
		AddNeighborsToOpenList(m_Start);
		FindRevealTargets();
		List<MapNode> MapNodes = new List<MapNode>();
		foreach (PathNode node in m_ConnectedLevelNodes)
		{
			//Include any level nodes still locked. Chest nodes have different reveal logic and are always considered in this search field.
			if (start.LevelType != MapNode.eLevelType.NORMAL || node.MapNode.LevelIndex > start.LevelIndex ||
			    ((node.MapNode.LevelType == MapNode.eLevelType.GARAGE && node.MapNode.LevelIcon.LevelState == LevelIcon.eLevelState.LOCKED) ||
			     node.MapNode.LevelType == MapNode.eLevelType.CHEST))
			{
				MapNodes.Add(node.MapNode);
			}
		}
		return MapNodes;
	}

	/// <summary>
	/// Resets this instance.
	/// </summary>
	public void Reset()
	{
		m_Start = null;
		m_Target = null;
		m_Included = null;

		m_IncludeLocked = true;
		m_IncludeRough = true;

		m_OpenList.Clear();
		m_ClosedList.Clear();

		m_ConnectedLevelNodes.Clear();
	}

	#endregion

	#region private methods

	/// <summary>
	/// Recursively expands nodes in search for target node.
	/// </summary>
	/// <returns><c>true</c>, if target node found, <c>false</c> otherwise.</returns>
	private bool FindPath()
	{
		if (m_OpenList.Count == 0)
		{
			Debug.LogWarning("Could not find valid path to target.");
			return false;
		}
		PathNode currentNode = m_OpenList[0];
		m_OpenList.RemoveAt(0);
		if (currentNode.MapNode == m_Target.MapNode)
		{
			m_Target.PreviousPathNode = currentNode.PreviousPathNode;
			return true;
		}
		m_ClosedList.Add(currentNode);
		AddNeighborsToOpenList(currentNode);
		return FindPath();

	}

	/// <summary>
	/// Finds the next connected garage and source nodes to reveal. Potentially creates unused paths to nodes beyond the target node.
	/// </summary>
	private void FindRevealTargets()
	{
		if (m_OpenList.Count > 0)
		{
			PathNode currentNode = m_OpenList[0];
			m_OpenList.RemoveAt(0);
			if (currentNode.MapNode.LevelType != MapNode.eLevelType.NO_LEVEL)
			{
				GarageLevelIcon garageIcon = (currentNode.MapNode.LevelIcon as GarageLevelIcon);
				if (garageIcon == null || garageIcon.IsActive)
				{
					m_ConnectedLevelNodes.Add(currentNode);
				}
				else
				{
					AddNeighborsToOpenList(currentNode);
				}
			}
			else
			{
				AddNeighborsToOpenList(currentNode);
			}
			m_ClosedList.Add(currentNode);
			FindRevealTargets();
		}
	}

	/// <summary>
	/// Adds the neighbors of previous node to the open list.
	/// </summary>
	/// <param name="previousNode">Previous node.</param>
	private void AddNeighborsToOpenList(PathNode previousNode)
	{
		MapNode[] neighbors = previousNode.MapNode.Neighbors;
		foreach (MapNode neighbor in neighbors)
		{
			if (neighbor != null)
			{
				bool expand = (m_IncludeLocked || neighbor.RevealState != MapNode.eRevealState.LOCKED) && (m_IncludeRough || !neighbor.IsRough);
				if (expand && m_Included != null)
				{
					expand = (neighbor.LevelType != MapNode.eLevelType.NORMAL || m_Included.Contains(neighbor));
				}
				bool foundInClosed = m_ClosedList.Find(n => n.MapNode == neighbor) != null;
				if (!foundInClosed && expand)
				{
					PathNode neighborNode = new PathNode(neighbor,
					                                     previousNode.DistanceTraveled + Vector3.Distance(previousNode.MapNode.transform.position, neighbor.transform.position),
					                                     Vector3.Distance(neighbor.transform.position, m_Target.MapNode.transform.position),
					                                     previousNode);
					PathNode foundInOpen = m_OpenList.Find(n => n.MapNode == neighbor);
					if (foundInOpen == null)
					{
						m_OpenList.Add(neighborNode);
					}
					else if (neighborNode.HeuristicDistance < foundInOpen.HeuristicDistance)
					{
						m_OpenList[m_OpenList.IndexOf(foundInOpen)] = neighborNode;
					}
				}
			}
		}
		m_OpenList.Sort(PathNode.Compare);
	}

	#endregion

	#region Path Node Class

	/// <summary>
	/// Wrapper class for MapNode classes. Handles storage of distance traveled from start and straight line distance to end.
	/// </summary>
	public class PathNode
	{
		private MapNode m_MapNode;
		private PathNode m_PreviousPathNode;
		protected float m_DistanceTraveled;
		protected float m_LinearDistanceToTarget;

		/// <summary>
		/// Constructs a new PathNode with the given MapNode, distance travelled and previous node.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <param name="distanceTravelled">Distance travelled.</param>
		/// <param name="linearDistanceToTarget">Linear distance to target.</param>
		/// <param name="previousNode">Previous node.</param>
		public PathNode(MapNode node, float distanceTravelled, float linearDistanceToTarget, PathNode previousNode = null)
		{
			m_MapNode = node;
			m_PreviousPathNode = previousNode;
			m_DistanceTraveled = distanceTravelled;
			m_LinearDistanceToTarget = linearDistanceToTarget;
		}

		/// <summary>
		/// Gets or sets the map node.
		/// </summary>
		/// <value>The map node.</value>
		public MapNode MapNode
		{
			get
			{
				return m_MapNode;
			}
			set
			{
				m_MapNode = value;
			}
		}

		/// <summary>
		/// Gets or sets the previous path node.
		/// </summary>
		/// <value>The previous path node.</value>
		public PathNode PreviousPathNode
		{
			get
			{
				return m_PreviousPathNode;
			}
			set
			{
				m_PreviousPathNode = value;
			}
		}
		/// <summary>
		/// Gets or sets the distance traveled.
		/// </summary>
		/// <value>The distance traveled.</value>
		public float DistanceTraveled
		{
			get
			{
				return m_DistanceTraveled;
			}
			set
			{
				m_DistanceTraveled = value;
			}
		}

		/// <summary>
		/// Gets or sets the linear distance to target.
		/// </summary>
		/// <value>The linear distance to target.</value>
		public float LinearDistanceToTarget
		{
			get
			{
				return m_LinearDistanceToTarget;
			}
			set
			{
				m_LinearDistanceToTarget = value;
			}
		}

		public float HeuristicDistance
		{
			get
			{
				return m_DistanceTraveled + m_LinearDistanceToTarget;
			}
		}

		/// <summary>
		/// Compares the path nodes.
		/// </summary>
		/// <returns>An comparator between the two nodes that sorts in ascending order.</returns>
		/// <param name="node1">Node1.</param>
		/// <param name="node2">Node2.</param>
		public static int Compare(PathNode node1, PathNode node2)
		{
			float difference = node1.HeuristicDistance - node2.HeuristicDistance;
			if (difference > 0)
			{
				return 1;
			}
			else if (difference < 0)
			{
				return -1;
			}
			return 0;
		}
	}

	#endregion
}
