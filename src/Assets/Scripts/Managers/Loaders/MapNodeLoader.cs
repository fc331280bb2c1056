/*
 * Each grid cell gets one loader that can hold a single map node instance and decides which of the
 * shared prefabs may be placed there. UpdateValidMapNodePrefabsList reads the in-bound neighbor
 * cells through m_Grid.Cells and filters the static prefab list into m_ValidMapNodePrefabs.
 * CycleMapNode and both AddMapNode overloads accept only prefabs from that filtered list, so the
 * list has to be refreshed after Initialize and whenever a neighbor changes. Placing a node
 * replaces the current one, instantiates the prefab under this transform, applies the grid's skin
 * material and rough overlay atlas, and links the new node to its occupied neighbors.
 */
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;

public class MapNodeLoader : MonoBehaviour
{
	/// <summary>
	/// One prefab list shared by every loader; replacing it through MapNodePrefabs affects all
	/// cells at once.
	/// </summary>
	[SerializeField][ReadOnly]
	static private List<MapNode> m_MapNodePrefabs = new List<MapNode>();

	[SerializeField][HideInInspector]
	protected MapBuilder m_Grid;
	[SerializeField][HideInInspector]
	protected MapNode m_MapNode;

	[SerializeField][HideInInspector]
	MapBuilder.IntVector2 m_Coordinates;
	[SerializeField][HideInInspector]
	Vector2 m_Size;

	[SerializeField][HideInInspector]
	bool m_IsInitialized = false;

	/// <summary>
	/// Subset of the shared prefabs whose open sides fit the current neighbors; it is rebuilt only
	/// by UpdateValidMapNodePrefabsList.
	/// </summary>
	[SerializeField][HideInInspector]
	List<MapNode> m_ValidMapNodePrefabs = new List<MapNode>();

	// ==============================================================
	// PUBLIC PROPERTIES
	// ==============================================================
	static public List<MapNode> MapNodePrefabs
	{
		get { return m_MapNodePrefabs; }
		set { m_MapNodePrefabs = value; }
	}

	public MapNode MapNode
	{
		get { return m_MapNode; }
		set { m_MapNode = value; }
	}

	public MapBuilder.IntVector2 Coordinates
	{
		get { return m_Coordinates; }
	}

	public Vector2 Size
	{
		get { return m_Size; }
	}

	// ==============================================================
	// PROPERTIES
	// ==============================================================
	MapBuilder.IntVector2 LeftNeighborCoords
	{
		// Neighbor coordinates are not bounds-checked here; callers test m_Coordinates against 0
		// and GridDimensions first. y grows downward, so the top neighbor sits at y - 1.
		get { return new MapBuilder.IntVector2(m_Coordinates.x - 1, m_Coordinates.y); }
	}

	MapBuilder.IntVector2 RightNeighborCoords
	{
		get { return new MapBuilder.IntVector2(m_Coordinates.x + 1, m_Coordinates.y); }
	}

	MapBuilder.IntVector2 TopNeighborCoords
	{
		get { return new MapBuilder.IntVector2(m_Coordinates.x, m_Coordinates.y - 1); }
	}

	MapBuilder.IntVector2 BottomNeighborCoords
	{
		get { return new MapBuilder.IntVector2(m_Coordinates.x, m_Coordinates.y + 1); }
	}

	// ==============================================================
	// PUBLIC METHODS
	// ==============================================================
	public void Initialize(MapBuilder grid, MapBuilder.IntVector2 coordinates, Vector2 size, MapNode mapNode = null)
	{
		m_Grid = grid;
		m_Coordinates = coordinates;
		m_Size = size;

		// A node passed in is adopted, reparented to this cell and centered on it; a null node
		// leaves the cell empty.
		m_MapNode = mapNode;
		if (m_MapNode != null)
		{
			m_MapNode.transform.parent = transform;
			m_MapNode.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// For each side inside the grid, an empty neighbor makes the side allowed, a neighbor whose
	/// node opens toward this cell makes it allowed and required, and a neighbor closed toward this
	/// cell makes it neither, so no chosen prefab can open into a closed side. Sides on the grid
	/// border are never allowed.
	/// </summary>
	public void UpdateValidMapNodePrefabsList()
	{
		List<MapNode.eNeighborPositions> validPositions = new List<MapNode.eNeighborPositions>();
		List<MapNode.eNeighborPositions> mustBeValidPositions = new List<MapNode.eNeighborPositions>();

		if (m_Coordinates.x > 0)
		{
			MapNodeLoader neighbor = m_Grid.Cells[LeftNeighborCoords.x][LeftNeighborCoords.y];
			if (neighbor.MapNode == null)
			{
				validPositions.Add(MapNode.eNeighborPositions.LEFT);
			}
			else if (neighbor.MapNode.ValidNeighborPositions.Contains(MapNode.eNeighborPositions.RIGHT))
			{
				validPositions.Add(MapNode.eNeighborPositions.LEFT);
				mustBeValidPositions.Add(MapNode.eNeighborPositions.LEFT);
			}
		}

		if (m_Coordinates.x < m_Grid.GridDimensions.x - 1)
		{
			MapNodeLoader neighbor = m_Grid.Cells[RightNeighborCoords.x][RightNeighborCoords.y];
			if (neighbor.MapNode == null)
			{
				validPositions.Add(MapNode.eNeighborPositions.RIGHT);
			}
			else if (neighbor.MapNode.ValidNeighborPositions.Contains(MapNode.eNeighborPositions.LEFT))
			{
				validPositions.Add(MapNode.eNeighborPositions.RIGHT);
				mustBeValidPositions.Add(MapNode.eNeighborPositions.RIGHT);
			}
		}
		
		if (m_Coordinates.y > 0)
		{
			MapNodeLoader neighbor = m_Grid.Cells[TopNeighborCoords.x][TopNeighborCoords.y];
			if (neighbor.MapNode == null)
			{
				validPositions.Add(MapNode.eNeighborPositions.TOP);
			}
			else if (neighbor.MapNode.ValidNeighborPositions.Contains(MapNode.eNeighborPositions.BOTTOM))
			{
				validPositions.Add(MapNode.eNeighborPositions.TOP);
				mustBeValidPositions.Add(MapNode.eNeighborPositions.TOP);
			}
		}

		if (m_Coordinates.y < m_Grid.GridDimensions.y - 1)
		{
			MapNodeLoader neighbor = m_Grid.Cells[BottomNeighborCoords.x][BottomNeighborCoords.y];
			if (neighbor.MapNode == null)
			{
				validPositions.Add(MapNode.eNeighborPositions.BOTTOM);
			}
			else if (neighbor.MapNode.ValidNeighborPositions.Contains(MapNode.eNeighborPositions.TOP))
			{
				validPositions.Add(MapNode.eNeighborPositions.BOTTOM);
				mustBeValidPositions.Add(MapNode.eNeighborPositions.BOTTOM);
			}
		}

		// A prefab passes when its open sides are a subset of the allowed sides and include every
		// required side. Example: left neighbor empty, right neighbor open toward us, top closed,
		// bottom off-grid gives allowed {LEFT, RIGHT} and required {RIGHT}; RIGHT-only or
		// LEFT+RIGHT prefabs pass, LEFT-only or RIGHT+TOP prefabs fail.
		m_ValidMapNodePrefabs.Clear();
		foreach (MapNode node in m_MapNodePrefabs)
		{
			// Rejects early any prefab with more open sides than there are allowed sides.
			bool isValidNodeForPositions = node.ValidNeighborPositions.Count <= validPositions.Count;
			if (isValidNodeForPositions)
			{
				foreach (MapNode.eNeighborPositions position in node.ValidNeighborPositions)
				{
					if (!validPositions.Contains(position))
					{
						isValidNodeForPositions = false;
						break;
					}
				}
			}

			if (isValidNodeForPositions)
			{
				foreach (MapNode.eNeighborPositions position in mustBeValidPositions)
				{
					if (!node.ValidNeighborPositions.Contains(position))
					{
						isValidNodeForPositions = false;
						break;
					}
				}
			}

			if (isValidNodeForPositions)
			{
				m_ValidMapNodePrefabs.Add(node);
			}
		}
	}

	/// <summary>
	/// Steps through the valid list in order and then to an empty cell. The current node is matched
	/// by name against the shared prefabs and located in the valid list; a missing or no longer
	/// valid current node gives -1, so the next pick is index 0. Example with three valid prefabs:
	/// 0, 1, 2, then 2 + 1 is not below 3, so the node is removed and the next call starts again at
	/// 0.
	/// </summary>
	public void CycleMapNode()
	{
		if (m_ValidMapNodePrefabs.Count == 0)
		{
			Debug.LogWarning("No valid nodes can be placed at this position.");
			return;
		}

		int currentNodeIndex = m_MapNode != null ? m_ValidMapNodePrefabs.IndexOf(m_MapNodePrefabs.Where(n => n.name == m_MapNode.name).FirstOrDefault()) : -1;
		int nextNodeIndex = -1;
		if (currentNodeIndex + 1 < m_ValidMapNodePrefabs.Count)
		{
			nextNodeIndex = (currentNodeIndex += 1) % m_ValidMapNodePrefabs.Count;
		}

		if (nextNodeIndex > -1)
		{
			AddMapNode(m_ValidMapNodePrefabs[nextNodeIndex]);
		}
		else
		{
			RemoveMapNode();
		}
	}

	/// <summary>
	/// A name not in the valid list yields null, which the overload below rejects with its
	/// configuration warning.
	/// </summary>
	public void AddMapNode(string nodeName)
	{
		if (m_ValidMapNodePrefabs.Count == 0)
		{
			Debug.LogWarning("No valid nodes can be placed at this position.");
			return;
		}

		MapNode node = m_ValidMapNodePrefabs.FirstOrDefault(n => n.name == nodeName);
		AddMapNode(node);
	}

	public void AddMapNode(MapNode node)
	{
		// Placement is limited to the filtered list, so UpdateValidMapNodePrefabsList must have
		// run for the current neighbors.
		if (!m_ValidMapNodePrefabs.Contains(node))
		{
			Debug.LogWarning("Node configuration not valid for this position");
			return;
		}

		RemoveMapNode();

		m_MapNode = Instantiate(node);
		// The instance keeps the prefab's name, which CycleMapNode relies on to find the current
		// prefab; Unity would otherwise add a clone suffix.
		m_MapNode.name = node.name;
		m_MapNode.transform.parent = transform;
		m_MapNode.transform.localPosition = Vector3.zero;

		m_Grid.SetSharedMaterial(m_MapNode.Visuals, m_Grid.m_SkinSharedMaterial);
		m_MapNode.SetRoughOverlayAtlas(m_Grid.m_RoughOverlayAtlas);

		// Only this node's own neighbor references are set here.
		LinkNeighborMapNodes();
	}

	/// <summary>
	/// Unregisters the node from the grid and from its neighbors before destroying it immediately;
	/// m_MapNode ends null even when the cell was already empty.
	/// </summary>
	public void RemoveMapNode()
	{
		if (m_MapNode != null)
		{
			m_Grid.RemoveLevelNode(m_MapNode, true);
			m_MapNode.ClearNeighbors();
			DestroyImmediate(m_MapNode.gameObject);
		}

		m_MapNode = null;
	}

	/// <summary>
	/// Does nothing for an empty cell; each occupied in-bound neighbor is attached under the side
	/// it lies on.
	/// </summary>
	public void LinkNeighborMapNodes()
	{
		if (m_MapNode == null)
			return;

		if (m_Coordinates.x > 0)
		{
			MapNodeLoader neighbor = m_Grid.Cells[LeftNeighborCoords.x][LeftNeighborCoords.y];
			if (neighbor.MapNode != null)
			{
				m_MapNode.AddNeighbor(neighbor.MapNode, MapNode.eNeighborPositions.LEFT);
			}
		}

		if (m_Coordinates.x < m_Grid.GridDimensions.x - 1)
		{
			MapNodeLoader neighbor = m_Grid.Cells[RightNeighborCoords.x][RightNeighborCoords.y];
			if (neighbor.MapNode != null)
			{
				m_MapNode.AddNeighbor(neighbor.MapNode, MapNode.eNeighborPositions.RIGHT);
			}
		}

		if (m_Coordinates.y > 0)
		{
			MapNodeLoader neighbor = m_Grid.Cells[TopNeighborCoords.x][TopNeighborCoords.y];
			if (neighbor.MapNode != null)
			{
				m_MapNode.AddNeighbor(neighbor.MapNode, MapNode.eNeighborPositions.TOP);
			}
		}

		if (m_Coordinates.y < m_Grid.GridDimensions.y - 1)
		{
			MapNodeLoader neighbor = m_Grid.Cells[BottomNeighborCoords.x][BottomNeighborCoords.y];
			if (neighbor.MapNode != null)
			{
				m_MapNode.AddNeighbor(neighbor.MapNode, MapNode.eNeighborPositions.BOTTOM);
			}
		}
	}
}
