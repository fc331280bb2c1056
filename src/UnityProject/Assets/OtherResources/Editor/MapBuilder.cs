/*
 * Lays out a map as a grid of MapNodeLoader cells stored column by column (m_Cells[x][y]), each of
 * which may carry a MapNode, and keeps a registry of nodes that hold level indices, grouped by
 * level type. UpdateGrid and the row and column insert and delete methods all follow one pattern:
 * build a fresh list of loaders through CreateNewGridCell, hand each surviving MapNode to its new
 * coordinate, destroy every old loader object, then swap m_Cells. Inserts and deletes also cut or
 * relink neighbor links at the edited line and move scene objects tagged SubMapProp by one cell.
 * SaveMap writes the grid settings and the occupied cells to JSON through BudgeJson. LoadMap
 * clears the grid, rebuilds it at the saved size and recreates nodes, level icons and level
 * registrations through LoadNodeList, while the skin methods share one material instance across
 * node and icon renderers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelraTia.JsonUtilities;
using UnityEngine;

public class MapBuilder : MonoBehaviour
{
    /// <summary>
    /// Nodes that carry a level, grouped by level type. AddLevelNode keeps each list sorted with
    /// MapNode.CompareMapNodesByLevel, never adds the same node twice and never stores a node of
    /// type NONE.
    /// </summary>
    [HideInInspector, SerializeField]
    protected Dictionary<MapNode.eLevelType, List<MapNode>> m_LevelNodes = new Dictionary<MapNode.eLevelType, List<MapNode>>();

    #region Grid Attributes
    public enum eEditMode
    {
        OFF,
        PATH_CREATION,
        LEVEL_ADDITION,
        CHANGE_VISUALS
    }

    public eEditMode m_EditMode = eEditMode.OFF;

    [SerializeField]
    public bool m_ShowCellHandle = true;
    [SerializeField]
    public Color m_CellButtonMain = new Color(0f, 1f, 0f, 0.1f);
    [SerializeField]
    public Color m_CellButtonBorder = new Color(0f, 1f, 0f, 1f);
    [SerializeField]
    public Color m_CellLinkColor = Color.red;

    /// <summary>
    /// Grid size in cells: x is the number of columns (m_Cells.Count) and y the number of cells in
    /// each column. Every grid edit changes this first and then rebuilds m_Cells to match, and most
    /// loops over the grid are bounded by it rather than by m_Cells.
    /// </summary>
    [SerializeField]
    protected IntVector2 m_GridDimensions;
    [SerializeField]
    protected Vector2 m_CellSize;
    /// <summary>
    /// Public copy of the grid size; LoadMap and Clean set it from the loaded or rebuilt grid.
    /// </summary>
    [SerializeField]
    public IntVector2 m_CurrentGridDimensions;
    [SerializeField]
    public Vector2 m_CurrentCellSize;
    [SerializeField]
    public bool m_ShowCellLinks;

    public List<MapNodeLoaderList> Cells
    {
        get { return m_Cells; }
    }

    /// <summary>
    /// Column-major storage: m_Cells[x] is column x and m_Cells[x][y] the loader in row y, with row
    /// 0 at the top, since CreateNewGridCell places higher y further down.
    /// </summary>
    [HideInInspector, SerializeField]
    protected List<MapNodeLoaderList> m_Cells;

    public IntVector2 GridDimensions
    {
        get { return m_GridDimensions; }
    }

    public Vector2 CellSize
    {
        get { return m_CellSize; }
    }

    #region Inline Classes
    /// <summary>
    /// Wraps one column's loaders in a [Serializable] class, because Unity cannot serialize a list
    /// of lists directly; the indexer reads and writes the inner List.
    /// </summary>
    [Serializable]
    public class MapNodeLoaderList
    {
        public List<MapNodeLoader> List = new List<MapNodeLoader>();

        public MapNodeLoader this[int i]
        {
            get { return List[i]; }
            set { List[i] = value; }
        }
    }

    [Serializable]
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int xCoord, int yCoord)
        {
            x = xCoord;
            y = yCoord;
        }

        /// <summary>
        /// Component-wise comparison of x and y; it is a separate overload and does not override
        /// object.Equals.
        /// </summary>
        public bool Equals(IntVector2 other)
        {
            return x == other.x && y == other.y;
        }
    }
    #endregion

    #region Unity
    [SerializeField]
    public GUIStyle m_LevelLabelStyle = new GUIStyle();

    public delegate void DrawRectHandle(Vector3 position, Vector2 size);
    #endregion
    #endregion

    #region Building Map Node Prefabs
    [SerializeField]
    public string m_MapNodeTemplatePrefabPath = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/MapNodes";

    [SerializeField]
    public string m_LevelIconPrefabPath = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/LevelIcons";
    [SerializeField]
    public List<LevelIcon> m_LevelIconPrefabs = new List<LevelIcon>();

    [SerializeField]
    public bool m_LevelIconPrefabsLoaded;
    [SerializeField]
    public bool m_SkinsLoaded;

    [SerializeField]
    public Dictionary<MapNode.eLevelType, bool> m_Foldouts = new Dictionary<MapNode.eLevelType, bool>();

    [SerializeField]
    public string m_SkinDirectoryPath = "Assets/OtherResources/Textures/SubMaps/Skins";

    [SerializeField]
    public string m_RoughOverlayAtlasPath = "None";

    [SerializeField]
    public List<string> m_SkinNames = new List<string>();
    [SerializeField]
    public Dictionary<string, Texture> m_Skins = new Dictionary<string, Texture>();
    /// <summary>
    /// Index into m_SkinNames; UpdateSkin uses the name at this index as the key into m_Skins, so
    /// the index must be in range and the name present in m_Skins.
    /// </summary>
    [SerializeField]
    public int m_CurrentSkin;

    #region Prefab Generation
    private const string DEFAULT_MAP_NODE_TEMPLATE_PREFAB_PATH = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/MapNodes";
    private const string DEFAULT_LEVEL_ICON_PREFAB_PATH = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/LevelIcons";
    private const string DEFAULT_SKIN_DIRECTORY_PATH = "Assets/OtherResources/Textures/SubMaps/Skins";
    private const string DEFAULT_OUTPUT_DIRECTORY = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/SavedMaps";
    private const string DEFAULT_OUTPUT_NAME = "NewSubMap";

    /// <summary>
    /// False until UpdateGrid first finishes. While it is false, UpdateGrid destroys every MapNode
    /// found under this object before building cells.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public bool m_MapIsLoaded;

    /// <summary>
    /// Copy of a map node prefab's material made in UpdateAllCells and assigned to node and icon
    /// renderers, so changing its ramp texture in UpdateSkin reskins all of them together.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public Material m_SkinSharedMaterial;

    [SerializeField]
    [HideInInspector]
    public AlriLixAtlasData m_RoughOverlayAtlas;

    [SerializeField]
    public string m_OutputDirectoryPath = "Assets/OtherResources/Prefabs/SubMap/MapBuilder/SavedMaps";
    [SerializeField]
    public string m_OutputName = "NewSubMap";

    /// <summary>
    /// JSON file read by LoadMap; SaveMap sets it to the file it just wrote.
    /// </summary>
    [SerializeField]
    public string m_LoadPath = string.Empty;

    public enum eGridEditType
    {
        NONE,
        INSERT,
        DELETE
    }

    [SerializeField]
    public eGridEditType m_GridEditType;

    /// <summary>
    /// Whether the new row or column goes before or after the index passed to InsertRow or
    /// InsertColumn.
    /// </summary>
    public enum eInsertPosition
    {
        BEFORE,
        AFTER
    }
    #endregion
    #endregion

    /// <summary>
    /// Calls Clean(true) as soon as the object wakes: map nodes are moved under this transform,
    /// every loader object is destroyed, and then this component itself is destroyed.
    /// </summary>
    private void Awake()
    {
        Clean(true);
    }

    #region Grid
    /// <summary>
    /// Resizes the grid to m_GridDimensions while keeping every node that still fits at the same
    /// coordinate. Nodes in cells outside the new size leave the level registry first, then every
    /// cell is rebuilt as a new loader and all old loader objects are destroyed.
    /// </summary>
    public void UpdateGrid()
    {
        // On the first update only, nodes already under this object are destroyed, so nothing left
        // over sits outside the grid being built.
        if (!m_MapIsLoaded)
        {
            foreach (MapNode node in transform.GetComponentsInChildren<MapNode>())
            {
                DestroyImmediate(node.gameObject);
            }
        }

        List<MapNodeLoaderList> newCells = new List<MapNodeLoaderList>();

        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            newCells.Add(new MapNodeLoaderList());
        }

        // Remove level nodes out of bounds
        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    // Example: shrinking a 4x4 grid to 3x4 puts every cell of column 3 out of
                    // bounds. Their nodes leave m_LevelNodes, and the remaining indices of the
                    // same type close the gap.
                    var outOfBoundsOnX = x >= m_GridDimensions.x;
                    var outOfBoundsOnY = y >= m_GridDimensions.y;

                    if ((outOfBoundsOnX || outOfBoundsOnY) && m_Cells[x][y].MapNode != null)
                    {
                        RemoveLevelNode(m_Cells[x][y].MapNode, true);
                    }
                }
            }
        }

        // Copy Stuff into new array
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                // CopyCell takes the node at the same coordinate in the old grid; a coordinate
                // beyond the old grid yields an empty cell, which is how growing the grid adds
                // blank cells.
                CopyCell(new IntVector2(x, y), newCells);
            }
        }

        // Destroy All Grid Cells
        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    if (m_Cells[x][y] != null)
                    {
                        // Old loaders are destroyed only after all of them have been read, because
                        // CopyCell needs the old grid.
                        DestroyImmediate(m_Cells[x][y].gameObject);
                    }
                }
            }
        }

        m_Cells = newCells;
        UpdateAllCells();

        m_MapIsLoaded = true;
    }

    /// <summary>
    /// Creates the shared skin material on first need, then lets each cell refresh its list of
    /// valid node prefabs.
    /// </summary>
    public void UpdateAllCells()
    {
        foreach (var node in MapNodeLoader.MapNodePrefabs)
        {
            if (m_SkinSharedMaterial == null && node.Visuals.Count > 0 && node.Visuals[0].sharedMaterial != null)
            {
                // Instantiate makes a separate material, so later texture changes do not touch the
                // material of the prefab asset. The loop stops at the first prefab with a usable
                // first renderer material.
                m_SkinSharedMaterial = Instantiate(node.Visuals[0].sharedMaterial);
                m_SkinSharedMaterial.name = "SkinSharedMaterial";
                break;
            }
        }

        if (m_Cells != null)
        {
            // Bounded by m_GridDimensions, so m_Cells must already match that size.
            for (int x = 0; x < m_GridDimensions.x; x++)
            {
                for (int y = 0; y < m_GridDimensions.y; y++)
                {
                    m_Cells[x][y].UpdateValidMapNodePrefabsList();
                }
            }
        }
    }

    /// <summary>
    /// Adds an empty row at rowIndex (BEFORE) or at rowIndex + 1 (AFTER). Rows from the new row
    /// downward move one row lower, and the helper shifts props below the new row down by one cell
    /// height.
    /// </summary>
    public void InsertRow(int rowIndex, eInsertPosition insertPosition)
    {
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            MapNode node = null;
            if (m_Cells != null && x < m_Cells.Count && rowIndex < m_Cells[x].List.Count)
            {
                node = m_Cells[x][rowIndex] != null ? m_Cells[x][rowIndex].MapNode : null;
                if (node != null)
                {
                    // Inserting before cuts each node's link to the row above, and inserting after
                    // cuts its link to the row below, because the new empty row will sit between
                    // those nodes.
                    node.RemoveNeighbor(insertPosition == eInsertPosition.BEFORE ? MapNode.eNeighborPositions.TOP : MapNode.eNeighborPositions.BOTTOM);
                }
            }
        }

        // The size grows before the helper runs, because the helper iterates the new size and
        // reads displaced rows from the old grid at y - 1.
        m_GridDimensions.y++;

        List<MapNodeLoaderList> newCells = new List<MapNodeLoaderList>();

        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            newCells.Add(new MapNodeLoaderList());
        }

        switch (insertPosition)
        {
            case eInsertPosition.BEFORE:
                InsertRowBefore(rowIndex, newCells);
                break;
            case eInsertPosition.AFTER:
                InsertRowAfter(rowIndex, newCells);
                break;
        }

        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    if (m_Cells[x][y] != null)
                    {
                        DestroyImmediate(m_Cells[x][y].gameObject);
                    }
                }
            }
        }

        m_Cells = newCells;
    }

    /// <summary>
    /// Column version of InsertRow: an empty column goes in at columnIndex or columnIndex + 1, and
    /// later columns and the props to their right move one cell width to the right.
    /// </summary>
    public void InsertColumn(int columnIndex, eInsertPosition insertPosition)
    {
        for (int y = 0; y < m_GridDimensions.y; y++)
        {
            MapNode node = null;
            if (m_Cells != null && columnIndex < m_Cells.Count && y < m_Cells[columnIndex].List.Count)
            {
                node = m_Cells[columnIndex][y] != null ? m_Cells[columnIndex][y].MapNode : null;
                if (node != null)
                {
                    // Cuts each node's left or right link on the side where the new empty column
                    // will appear.
                    node.RemoveNeighbor(insertPosition == eInsertPosition.BEFORE ? MapNode.eNeighborPositions.LEFT : MapNode.eNeighborPositions.RIGHT);
                }
            }
        }

        m_GridDimensions.x++;

        List<MapNodeLoaderList> newCells = new List<MapNodeLoaderList>();

        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            newCells.Add(new MapNodeLoaderList());
        }

        switch (insertPosition)
        {
            case eInsertPosition.BEFORE:
                InsertColumnBefore(columnIndex, newCells);
                break;
            case eInsertPosition.AFTER:
                InsertColumnAfter(columnIndex, newCells);
                break;
        }

        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    if (m_Cells[x][y] != null)
                    {
                        DestroyImmediate(m_Cells[x][y].gameObject);
                    }
                }
            }
        }

        m_Cells = newCells;
    }

    /// <summary>
    /// Removes row rowIndex. Props below it move up one cell, the row's nodes lose their vertical
    /// links, the rows under it are rebuilt one row higher, and the row that takes its place is
    /// relinked.
    /// </summary>
    public void DeleteRow(int rowIndex)
    {
        // Bottom edge of the row in world space: rows extend downward, so this is the cell centre
        // minus half a cell height. Read before any rebuild, so column 0 and the row must exist.
        float vertLimit = m_Cells[0][rowIndex].transform.position.y - m_CellSize.y / 2f;

        ShiftSubMapPropsVertical(vertLimit, m_CellSize.y);

        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            MapNode node = null;
            if (m_Cells != null && x < m_Cells.Count && rowIndex < m_Cells[x].List.Count)
            {
                node = m_Cells[x][rowIndex] != null ? m_Cells[x][rowIndex].MapNode : null;
                if (node != null)
                {
                    node.RemoveNeighbor(MapNode.eNeighborPositions.TOP);
                    node.RemoveNeighbor(MapNode.eNeighborPositions.BOTTOM);
                }
            }
        }

        m_GridDimensions.y--;

        List<MapNodeLoaderList> newCells = new List<MapNodeLoaderList>();

        // Create new grid of correct dimensions
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            newCells.Add(new MapNodeLoaderList());
        }

        // Fill the new grid
        for (int y = 0; y < m_GridDimensions.y + 1; y++)
        {
            for (int x = 0; x < m_GridDimensions.x; x++)
            {
                if (y < rowIndex)
                {
                    // Carry the cells up until the row to delete 
                    CopyCell(new IntVector2(x, y), newCells);
                }
                else if (y > rowIndex)
                {
                    // Carry the cells below the row to delete
                    MapNode node = null;
                    if (m_Cells != null && x < m_Cells.Count && y < m_Cells[x].List.Count)
                    {
                        node = m_Cells[x][y] != null ? m_Cells[x][y].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x, y - 1), node, newCells);
                }
            }
        }

        // Destroy old grid cells
        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    if (m_Cells[x][y] != null)
                    {
                        DestroyImmediate(m_Cells[x][y].gameObject);
                    }
                }
            }
        }

        m_Cells = newCells;

        // The row now at rowIndex lost its vertical links, so its cells relink to their new
        // neighbors. The loop condition skips this when the last row was deleted.
        for (int x = 0; x < m_GridDimensions.x && rowIndex < m_GridDimensions.y; x++)
        {
            m_Cells[x][rowIndex].LinkNeighborMapNodes();
        }
    }

    /// <summary>
    /// Removes column columnIndex the same way DeleteRow removes a row, with props shifted left and
    /// the column now at columnIndex relinked.
    /// </summary>
    public void DeleteColumn(int columnIndex)
    {
        // Left edge of the column. Props to the right of it, including any inside the deleted
        // column, move left by one cell width.
        float horzLimit = m_Cells[columnIndex][0].transform.position.x - m_CellSize.x / 2f;

        ShiftSubMapPropsHorizontal(horzLimit, -m_CellSize.x);

        for (int y = 0; y < m_GridDimensions.y; y++)
        {
            MapNode node = null;
            if (m_Cells != null && columnIndex < m_Cells.Count && y < m_Cells[columnIndex].List.Count)
            {
                node = m_Cells[columnIndex][y] != null ? m_Cells[columnIndex][y].MapNode : null;
                if (node != null)
                {
                    node.RemoveNeighbor(MapNode.eNeighborPositions.LEFT);
                    node.RemoveNeighbor(MapNode.eNeighborPositions.RIGHT);
                }
            }
        }

        m_GridDimensions.x--;

        List<MapNodeLoaderList> newCells = new List<MapNodeLoaderList>();

        //Create new grid of correct dimensions
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            newCells.Add(new MapNodeLoaderList());
        }

        //Fill the new grid
        for (int x = 0; x < m_GridDimensions.x + 1; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                // Per column, y still rises in order, as CreateNewGridCell requires.
                if (x < columnIndex)
                {
                    //Carry the cells up until the column to delete 
                    CopyCell(new IntVector2(x, y), newCells);
                }
                else if (x > columnIndex)
                {
                    //Carry the cells after the column to delete
                    MapNode node = null;
                    if (m_Cells != null && x < m_Cells.Count && y < m_Cells[x].List.Count)
                    {
                        node = m_Cells[x][y] != null ? m_Cells[x][y].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x - 1, y), node, newCells);
                }
            }
        }

        // Destroy old grid cells
        if (m_Cells != null)
        {
            for (int x = 0; x < m_Cells.Count; x++)
            {
                for (int y = 0; y < m_Cells[x].List.Count; y++)
                {
                    if (m_Cells[x][y] != null)
                    {
                        DestroyImmediate(m_Cells[x][y].gameObject);
                    }
                }
            }
        }

        m_Cells = newCells;

        for (int y = 0; y < m_GridDimensions.y && columnIndex < m_GridDimensions.x; y++)
        {
            m_Cells[columnIndex][y].LinkNeighborMapNodes();
        }
    }

    /// <summary>
    /// Builds the new cell at coord carrying the node from the same coordinate of the old grid. A
    /// coordinate the old grid lacks gives a null node, and so an empty cell.
    /// </summary>
    void CopyCell(IntVector2 coord, List<MapNodeLoaderList> newGrid)
    {
        MapNode node = null;
        if (m_Cells != null && coord.x < m_Cells.Count && coord.y < m_Cells[coord.x].List.Count)
        {
            node = m_Cells[coord.x][coord.y] != null ? m_Cells[coord.x][coord.y].MapNode : null;
        }

        CreateNewGridCell(coord, node, newGrid);
    }

    /// <summary>
    /// Creates a loader, initializes it with this builder, its coordinate, the cell size and an
    /// optional node, then places it under this transform. The loader is appended to its column and
    /// then read back at coord.y, so callers must create each column's cells in rising y order
    /// starting at 0.
    /// </summary>
    void CreateNewGridCell(IntVector2 coord, MapNode mapNode, List<MapNodeLoaderList> newGrid)
    {
        MapNodeLoader newMapNodeLoader = new GameObject().AddComponent<MapNodeLoader>();
        newMapNodeLoader.name = "MapNodeLoader";
        newGrid[coord.x].List.Add(newMapNodeLoader);
        newGrid[coord.x][coord.y].Initialize(this, coord, m_CellSize, mapNode);
        newGrid[coord.x][coord.y].name = newGrid[coord.x][coord.y].name.Replace("(Clone)", string.Empty);

        // Cell centres lie right and down from this transform's origin. Example: cell size (2, 2)
        // and coord (1, 2) give local position (3, -5).
        float newXPos = coord.x * m_CellSize.x + (m_CellSize.x / 2.0f);
        float newYPos = -(coord.y * m_CellSize.y) - (m_CellSize.y / 2.0f);

        newGrid[coord.x][coord.y].transform.parent = transform;
        newGrid[coord.x][coord.y].transform.localPosition = new Vector3(newXPos, newYPos, 0);
    }

    /// <summary>
    /// Measures m_Cells itself rather than m_GridDimensions: x is the column count and y the
    /// longest column, or (0, 0) when there are no columns.
    /// </summary>
    public IntVector2 GetGridDimensions()
    {
        if (m_Cells != null && m_Cells.Count > 0)
        {
            int max_rows = m_Cells.Count;
            int max_cols = m_Cells.Max(col => col.List.Count);
            return new IntVector2(max_rows, max_cols);
        }

        return new IntVector2(0, 0);
    }
    #endregion

    #region Nodes
    /// <summary>
    /// Registers a node under its level type and re-sorts that type's list by level; nodes of type
    /// NONE are ignored.
    /// </summary>
    public void AddLevelNode(MapNode node)
    {
        if (node.LevelType == MapNode.eLevelType.NONE)
        {
            return;
        }

        if (m_LevelNodes.ContainsKey(node.LevelType) == false)
        {
            m_LevelNodes.Add(node.LevelType, new List<MapNode> { node });
        }

        else if (m_LevelNodes[node.LevelType].Contains(node) == false)
        {
            m_LevelNodes[node.LevelType].Add(node);
        }

        m_LevelNodes[node.LevelType].Sort(MapNode.CompareMapNodesByLevel);
    }

    /// <summary>
    /// Removes the node from every type's list. When updateIndices is set, each list that held the
    /// node first has its higher indices moved down by one. Example: indices 0, 1, 2, 3 with index
    /// 1 removed become 0, 1, 2.
    /// </summary>
    public void RemoveLevelNode(MapNode node, bool updateIndices = true)
    {
        foreach (MapNode.eLevelType type in m_LevelNodes.Keys)
        {
            if (m_LevelNodes[type].Contains(node) && updateIndices)
            {
                foreach (MapNode mapNode in m_LevelNodes[type])
                {
                    if (mapNode != node && mapNode.LevelIndex > node.LevelIndex)
                    {
                        mapNode.SetLevelIndex(mapNode.LevelIndex - 1);
                    }
                }
            }

            // Runs for every type, not only the node's own type; Remove is a no-op on lists
            // without the node, and TrimExcess releases spare capacity.
            m_LevelNodes[type].Remove(node);
            m_LevelNodes[type].TrimExcess();
        }
    }

    /// <summary>
    /// Exchanges the level indices of two nodes of the same type and re-sorts that type's list;
    /// mixed types are logged as an error and left unchanged.
    /// </summary>
    public void SwapNodes(MapNode node1, MapNode node2)
    {
        if (node1.LevelType != node2.LevelType)
        {
            Debug.LogError("Cannot swap nodes which do not have the same level type");
            return;
        }

        int tempLevelIndex = node1.LevelIndex;
        node1.SetLevelIndex(node2.LevelIndex);
        node2.SetLevelIndex(tempLevelIndex);

        m_LevelNodes[node1.LevelType].Sort(MapNode.CompareMapNodesByLevel);
    }

    /// <summary>
    /// Next free index is one past the highest index in use and does not fill gaps: indices 0, 2
    /// and 5 give 6. An absent or empty type gives 0, and NONE always gives -1.
    /// </summary>
    public int GetNextLevelIndex(MapNode.eLevelType type)
    {
        bool hasNodesOfType = m_LevelNodes.ContainsKey(type) && m_LevelNodes[type].Count > 0;
        int index = hasNodesOfType ? m_LevelNodes[type].Max(n => n.LevelIndex) + 1 : 0;

        if (type == MapNode.eLevelType.NONE)
        {
            index = -1;
        }

        return index;
    }

    public Dictionary<MapNode.eLevelType, List<MapNode>> LevelNodes
    {
        get { return m_LevelNodes; }
    }
    #endregion

    #region Skins
    /// <summary>
    /// Points the shared material's _RampTex at the selected skin texture, and does nothing when
    /// the material is missing or lacks that property.
    /// </summary>
    public void UpdateSkin()
    {
        if (m_SkinSharedMaterial != null && m_SkinSharedMaterial.HasProperty("_RampTex"))
        {
            m_SkinSharedMaterial.SetTexture("_RampTex", m_Skins[m_SkinNames[m_CurrentSkin]]);
        }
    }
    #endregion

    #region Saving/Loading Maps
    /// <summary>
    /// Keys of the saved JSON. SaveMap, GetNodeArray, LoadMap and LoadNodeList must agree on them,
    /// and changing one stops files saved earlier from loading.
    /// </summary>
    public const string DIMENSIONS_KEY = "m_GridDimensions";
    public const string CELL_SIZE_KEY = "m_CellSize";
    public const string TEMPLATE_PATH_KEY = "m_MapNodeTemplatePrefabPath";
    public const string LEVEL_ICON_PATH_KEY = "m_LevelIconPrefabPath";
    public const string SKIN_DIRECTORY_PATH_KEY = "m_SkinDirectoryPath";
    public const string CURRENT_SKIN_KEY = "m_CurrentSkin";
    public const string OUTPUT_PATH_KEY = "m_OutputDirectoryPath";
    public const string OUTPUT_NAME_KEY = "m_OutputName";
    public const string NODE_LIST_KEY = "Nodes";
    public const string COORDINATES_KEY = "Coordinates";
    public const string NODE_NAME_KEY = "NodeName";
    public const string SPRITE_NAME_KEY = "SpriteName";
    public const string NODE_TYPE_KEY = "m_NodeType";
    public const string LEVEL_TYPE_KEY = "m_LevelType";
    public const string LEVEL_INDEX_KEY = "m_LevelIndex";
    public const string LEVEL_ICON_INFO_KEY = "LEVEL_ICON_INFO";

    /// <summary>
    /// Tag of the scene objects that the grid edits move along with inserted or deleted rows and
    /// columns.
    /// </summary>
    public const string PROP_TAG = "SubMapProp";

    /// <summary>
    /// Writes the grid size, cell size, asset paths, skin index, output settings and occupied cells
    /// to JSON, then sets m_LoadPath to that file.
    /// </summary>
    public void SaveMap()
    {
        Hashtable root = new Hashtable();
        root.Add(DIMENSIONS_KEY, new ArrayList { m_GridDimensions.x, m_GridDimensions.y });
        root.Add(CELL_SIZE_KEY, new ArrayList { m_CellSize.x, m_CellSize.y });
        root.Add(TEMPLATE_PATH_KEY, m_MapNodeTemplatePrefabPath);
        root.Add(LEVEL_ICON_PATH_KEY, m_LevelIconPrefabPath);
        root.Add(SKIN_DIRECTORY_PATH_KEY, m_SkinDirectoryPath);
        root.Add(CURRENT_SKIN_KEY, m_CurrentSkin);
        root.Add(OUTPUT_PATH_KEY, m_OutputDirectoryPath);
        root.Add(OUTPUT_NAME_KEY, m_OutputName);
        root.Add(NODE_LIST_KEY, GetNodeArray());

        // Example: output directory "Maps" and name "Forest" give "Maps/Forest/Forest.json".
        // File.WriteAllText throws if the inner folder does not exist.
        string path = m_OutputDirectoryPath + "/" + m_OutputName + "/" + m_OutputName + ".json";
        File.WriteAllText(path, BudgeJson.jsonEncode(root, true, true));
        m_LoadPath = path;
    }

    /// <summary>
    /// Lists only the occupied cells, each with its coordinate, node type, level type, level index
    /// and node name. The level index is stored as a string, which Convert.ToInt32 in LoadNodeList
    /// reads back.
    /// </summary>
    public ArrayList GetNodeArray()
    {
        ArrayList list = new ArrayList();
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                if (m_Cells[x][y].MapNode != null)
                {
                    var node = new Hashtable();
                    node.Add(COORDINATES_KEY, new ArrayList { x, y });
                    node.Add(NODE_TYPE_KEY, m_Cells[x][y].MapNode.NodeType.ToString());
                    node.Add(LEVEL_TYPE_KEY, m_Cells[x][y].MapNode.LevelType.ToString());
                    node.Add(LEVEL_INDEX_KEY, m_Cells[x][y].MapNode.LevelIndex.ToString());
                    node.Add(NODE_NAME_KEY, m_Cells[x][y].MapNode.name);

                    if (m_Cells[x][y].MapNode.LevelIcon != null)
                    {
                        var iconNode = new Hashtable();
                        // The icon writes its own fields into a nested table, which LoadNodeList
                        // hands back to LevelIcon.Deserialize.
                        m_Cells[x][y].MapNode.LevelIcon.Serialize(iconNode);
                        node.Add(LEVEL_ICON_INFO_KEY, iconNode);
                    }

                    list.Add(node);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Any exception is logged and not rethrown, so fields assigned before the failure keep their
    /// new values.
    /// </summary>
    public void LoadMap()
    {
        try
        {
            // A 0x0 update first removes every node from the level registry and destroys all
            // existing loaders, so the load starts from an empty grid.
            m_GridDimensions.x = 0;
            m_GridDimensions.y = 0;

            UpdateGrid();

            string jsonString = File.ReadAllText(m_LoadPath);
            Hashtable root = BudgeJson.jsonDecode(jsonString) as Hashtable;

            ArrayList dims = (ArrayList)root[DIMENSIONS_KEY];
            m_GridDimensions.x = Convert.ToInt32(dims[0]);
            m_GridDimensions.y = Convert.ToInt32(dims[1]);
            m_CurrentGridDimensions.x = m_GridDimensions.x;
            m_CurrentGridDimensions.y = m_GridDimensions.y;

            ArrayList cellDims = (ArrayList)root[CELL_SIZE_KEY];
            m_CellSize.x = Convert.ToSingle(cellDims[0]);
            m_CellSize.y = Convert.ToSingle(cellDims[1]);

            m_MapNodeTemplatePrefabPath = (string)root[TEMPLATE_PATH_KEY];
            m_LevelIconPrefabPath = (string)root[LEVEL_ICON_PATH_KEY];
            m_SkinDirectoryPath = (string)root[SKIN_DIRECTORY_PATH_KEY];
            m_CurrentSkin = Convert.ToInt32(root[CURRENT_SKIN_KEY]);

            m_OutputDirectoryPath = (string)root[OUTPUT_PATH_KEY];
            m_OutputName = (string)root[OUTPUT_NAME_KEY];

            // With the old columns gone, this builds an empty grid at the saved size, and
            // LoadNodeList then fills it.
            UpdateGrid();
            LoadNodeList((ArrayList)root[NODE_LIST_KEY]);
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong loading map from json.");
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Recreates the node saved for each entry in its cell. Typed nodes also get a level icon and a
    /// registry entry, while untyped nodes get no icon.
    /// </summary>
    public void LoadNodeList(ArrayList nodeList)
    {
        foreach (var nodeObj in nodeList)
        {
            var node = nodeObj as Hashtable;

            ArrayList dims = (ArrayList)node[COORDINATES_KEY];
            int x = Convert.ToInt32(dims[0]);
            int y = Convert.ToInt32(dims[1]);

            string nodeName = ((string)node[NODE_NAME_KEY]);
            // The cell's AddMapNode receives the saved node name, and the lines after it expect
            // the cell's MapNode to be set.
            m_Cells[x][y].AddMapNode(nodeName);

            // Enum.Parse throws on a name the enum lacks, which aborts the rest of the list;
            // LoadMap's catch logs it.
            MapNode.eNodeType nodeType = (MapNode.eNodeType)Enum.Parse(typeof(MapNode.eNodeType), (string)node[NODE_TYPE_KEY]);
            m_Cells[x][y].MapNode.NodeType = nodeType;

            MapNode.eLevelType levelType = (MapNode.eLevelType)Enum.Parse(typeof(MapNode.eLevelType), (string)node[LEVEL_TYPE_KEY]);
            int levelIndex = Convert.ToInt32(node[LEVEL_INDEX_KEY]);

            if (levelType != MapNode.eLevelType.NONE)
            {
                // Picks the first loaded icon prefab whose name contains the level type's name,
                // ignoring case, so m_LevelIconPrefabs must be filled before loading.
                var levelIconPrefab = m_LevelIconPrefabs.Find(p => p.name.ToLower().Contains(levelType.ToString().ToLower()));
                LevelIcon levelIcon = Instantiate(levelIconPrefab);
                levelIcon.name = levelIcon.name.Replace("(Clone)", string.Empty);

                // Puts the new icon on the shared skin material, as SetSkinToAll does for existing
                // icons.
                SetSharedMaterial(levelIcon.SlotVisuals, m_SkinSharedMaterial);

                m_Cells[x][y].MapNode.SetLevelType(levelType, levelIndex, levelIcon);

                if (node.ContainsKey(LEVEL_ICON_INFO_KEY) && node[LEVEL_ICON_INFO_KEY] is Hashtable)
                {
                    var levelIconNode = node[LEVEL_ICON_INFO_KEY] as Hashtable;
                    // Runs after SetLevelType, which hands the new icon to the node, so LevelIcon
                    // is set when its saved data is applied.
                    m_Cells[x][y].MapNode.LevelIcon.Deserialize(levelIconNode);
                }

                AddLevelNode(m_Cells[x][y].MapNode);
                m_Cells[x][y].MapNode.SetRoughOverlayAtlas(m_RoughOverlayAtlas);
            }
            else
            {
                m_Cells[x][y].MapNode.SetLevelType(levelType, levelIndex, null);
            }           
       }
    }

    /// <summary>
    /// Destroys every loader object and empties m_Cells. It then either destroys this component or
    /// rebuilds an empty 0x0 grid and records its size.
    /// </summary>
    public void Clean(bool destroyBuilder = true)
    {
        for (int x = 0; x < m_Cells.Count; x++)
        {
            for (int y = 0; y < m_Cells[x].List.Count; y++)
            {
                if (m_Cells[x][y].MapNode != null)
                {
                    // Reparenting first keeps a node out of its loader's hierarchy, so destroying
                    // the loader does not also destroy a node placed beneath it.
                    m_Cells[x][y].MapNode.transform.parent = transform;
                }

                DestroyImmediate(m_Cells[x][y].gameObject);
            }
        }

        m_Cells.Clear();

        if (destroyBuilder)
        {
            // DestroyImmediate on the component removes only this MapBuilder, not its GameObject.
            DestroyImmediate(this);
        }
        else
        {
            m_GridDimensions = new IntVector2(0, 0);
            UpdateGrid();
            m_CurrentGridDimensions = GetGridDimensions();
        }
    }

    /// <summary>
    /// Applies one material to the renderers of every node and level icon on the grid.
    /// </summary>
    public void SetSkinToAll(Material sharedMaterial)
    {
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                if (m_Cells[x][y].MapNode != null)
                {
                    SetSharedMaterial(m_Cells[x][y].MapNode.Visuals, sharedMaterial);

                    if (m_Cells[x][y].MapNode.LevelIcon != null)
                    {
                        SetSharedMaterial(m_Cells[x][y].MapNode.LevelIcon.SlotVisuals, sharedMaterial);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the current rough overlay atlas to every node on the grid.
    /// </summary>
    public void SetRoughOverlay()
    {
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                if (m_Cells[x][y].MapNode != null)
                {
                    m_Cells[x][y].MapNode.SetRoughOverlayAtlas(m_RoughOverlayAtlas);
                }
            }
        }
    }

    /// <summary>
    /// A null material is ignored, so renderers keep what they had.
    /// </summary>
    public void SetSharedMaterial(List<Renderer> renderers, Material sharedMaterial)
    {
        if (sharedMaterial != null)
        {
            foreach (var r in renderers)
            {
                r.sharedMaterial = sharedMaterial;
            }
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// Fills the new grid with column columnIndex empty: earlier columns keep their x, and later
    /// ones take the node from old column x - 1.
    /// </summary>
    private void InsertColumnBefore(int columnIndex, List<MapNodeLoaderList> newGrid)
    {
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                if (x < columnIndex) // Copy stuff before new column
                {
                    CopyCell(new IntVector2(x, y), newGrid);
                }
                else if (x == columnIndex) // Create new column
                {
                    CreateNewGridCell(new IntVector2(x, y), null, newGrid);
                }
                else // Copy stuff after
                {
                    MapNode node = null;
                    if ((m_Cells != null) && (x - 1 < m_Cells.Count) && (y < m_Cells[x - 1].List.Count))
                    {
                        node = (m_Cells[x - 1][y] != null) ? m_Cells[x - 1][y].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x, y), node, newGrid);
                }
            }
        }

        // Left edge of the new column, so props in and beyond the column that was displaced move
        // right by one cell width. Needs at least one row.
        float horzLimit = newGrid[columnIndex][0].transform.position.x - m_CellSize.x / 2f;
        ShiftSubMapPropsHorizontal(horzLimit, m_CellSize.x);
    }

    /// <summary>
    /// Same as InsertColumnBefore but the empty column is columnIndex + 1, so column columnIndex
    /// itself is still copied in place.
    /// </summary>
    private void InsertColumnAfter(int columnIndex, List<MapNodeLoaderList> newGrid)
    {
        for (int x = 0; x < m_GridDimensions.x; x++)
        {
            for (int y = 0; y < m_GridDimensions.y; y++)
            {
                if (x <= columnIndex) // Copy stuff before new column
                {
                    CopyCell(new IntVector2(x, y), newGrid);
                }
                else if (x == columnIndex + 1) // Create new column
                {
                    CreateNewGridCell(new IntVector2(x, y), null, newGrid);
                }
                else // Copy stuff after
                {
                    MapNode node = null;
                    if ((m_Cells != null) && (x - 1 < m_Cells.Count) && (y < m_Cells[x - 1].List.Count))
                    {
                        node = (m_Cells[x - 1][y] != null) ? m_Cells[x - 1][y].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x, y), node, newGrid);
                }
            }
        }

        // Right edge of column columnIndex, which is the left edge of the new column.
        float horzLimit = newGrid[columnIndex][0].transform.position.x + m_CellSize.x / 2f;
        ShiftSubMapPropsHorizontal(horzLimit, m_CellSize.x);
    }

    /// <summary>
    /// Fills the new grid with row rowIndex empty: earlier rows keep their y, and later rows take
    /// the node from old row y - 1.
    /// </summary>
    private void InsertRowBefore(int rowIndex, List<MapNodeLoaderList> newGrid)
    {
        for (int y = 0; y < m_GridDimensions.y; y++)
        {
            for (int x = 0; x < m_GridDimensions.x; x++)
            {
                if (y < rowIndex) // Copy stuff before new Row
                {
                    CopyCell(new IntVector2(x, y), newGrid);
                }
                else if (y == rowIndex) // Create new Row
                {
                    CreateNewGridCell(new IntVector2(x, y), null, newGrid);
                }
                else // Copy stuff after
                {
                    MapNode node = null;
                    if ((m_Cells != null) && (x < m_Cells.Count) && (y - 1 < m_Cells[x].List.Count))
                    {
                        node = (m_Cells[x][y - 1] != null) ? m_Cells[x][y - 1].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x, y), node, newGrid);
                }
            }
        }

        // Top edge of the new row, since rows extend downward. Props below it move down by one
        // cell height.
        float vertLimit = newGrid[0][rowIndex].transform.position.y + m_CellSize.y / 2f;
        ShiftSubMapPropsVertical(vertLimit, -m_CellSize.y);
    }

    /// <summary>
    /// Same as InsertRowBefore but the empty row is rowIndex + 1, so row rowIndex itself is still
    /// copied in place.
    /// </summary>
    private void InsertRowAfter(int rowIndex, List<MapNodeLoaderList> newGrid)
    {
        for (int y = 0; y < m_GridDimensions.y; y++)
        {
            for (int x = 0; x < m_GridDimensions.x; x++)
            {
                if (y <= rowIndex) // Copy stuff before new Row
                {
                    CopyCell(new IntVector2(x, y), newGrid);
                }
                else if (y == rowIndex + 1) // Create new Row
                {
                    CreateNewGridCell(new IntVector2(x, y), null, newGrid);
                }
                else // Copy stuff after
                {
                    MapNode node = null;
                    if ((m_Cells != null) && (x < m_Cells.Count) && (y - 1 < m_Cells[x].List.Count))
                    {
                        node = (m_Cells[x][y - 1] != null) ? m_Cells[x][y - 1].MapNode : null;
                    }

                    CreateNewGridCell(new IntVector2(x, y), node, newGrid);
                }
            }
        }

        // Bottom edge of row rowIndex, which is the top edge of the new row.
        float vertLimit = newGrid[0][rowIndex].transform.position.y - m_CellSize.y / 2f;
        ShiftSubMapPropsVertical(vertLimit, -m_CellSize.y);
    }

    /// <summary>
    /// Moves every active object tagged PROP_TAG whose world x is beyond horzLimit by offset.
    /// Translate with no Space argument moves along the object's own axes.
    /// </summary>
    private void ShiftSubMapPropsHorizontal(float horzLimit, float offset)
    {
        List<GameObject> props = new List<GameObject>(GameObject.FindGameObjectsWithTag(PROP_TAG));

        foreach (var prop in props)
        {
            if (prop.transform.position.x > horzLimit)
            {
                prop.transform.Translate(offset, 0, 0);
            }
        }
    }

    /// <summary>
    /// Moves every active object tagged PROP_TAG whose world y is below vertLimit by offset. Below
    /// means further down the grid, since rows extend toward negative y.
    /// </summary>
    private void ShiftSubMapPropsVertical(float vertLimit, float offset)
    {
        List<GameObject> props = new List<GameObject>(GameObject.FindGameObjectsWithTag(PROP_TAG));

        foreach (var prop in props)
        {
            if (prop.transform.position.y < vertLimit)
            {
                prop.transform.Translate(0, offset, 0);
            }
        }
    }
    #endregion
}
