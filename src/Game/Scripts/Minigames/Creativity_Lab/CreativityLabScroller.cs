/*
 * Builds one side panel of tiles that slides in from the left or right screen edge and scrolls
 * vertically. Initialize must run first: it sizes the background and the panel's hidden offset
 * from the column count times the tile width plus the buffers, lays the data's items out row by
 * row under the scroll target, and then sets the scroll controller's limits from the first and
 * last laid-out items. Taps and drags on tiles come back through callbacks that place or remove
 * items through the lab context and pause or resume scrolling. Show and hide each store a
 * completion callback, which runs when the panel animation reports that it has finished.
 */
using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Encapsulates a tiled scroll off the left or right side of the screen.
/// </summary>
public class CreativityLabScroller : MonoBehaviour
{

    #region Exposed vars

	/// <summary>
	/// Supplies the item infos used for tile setup, and receives every place and remove request
	/// made from taps and drops.
	/// </summary>
	[SerializeField][Header("Context")]
	private CreativityLabContext m_LabContext;

    /// <summary>
    /// Empty widths added before the first column and after the last one; the background width, the
    /// panel's hidden offset and each tile's x all include them.
    /// </summary>
    [Header("Tiling")]
    [SerializeField]
    private float m_LeftBuffer;
    [SerializeField]
    private float m_RightBuffer;
    /// <summary>
    /// Chooses the side. It flips the sign of the background offset, the hidden offset, the tile x
    /// positions and the drag area offset.
    /// </summary>
    [SerializeField]
    private bool m_IsLeftSide;

    /// <summary>
    /// The top limit's y is where the first tile row starts; together with the bottom limit it
    /// bounds GetOnScreenItems.
    /// </summary>
    [Header("Limits")]
    [SerializeField]
    private Transform m_TopLimit;
    [SerializeField]
    private Transform m_BottomLimit;

    [Header("Objects")]
    [SerializeField]
    private UIPanel m_Panel;
    [SerializeField]
    private GameObject m_ScrollerBackground;
    [SerializeField]
    private CreativityLabScrollController m_ScrollController;

    #endregion

    #region Local vars

    /// <summary>
    /// Extra distance added to the hidden offset beyond the scroller's own width.
    /// </summary>
    private const float PANEL_BUFFER = 50f;

    /// <summary>
    /// Null before Initialize succeeds and after Clean; the touch helpers check for null, but
    /// GetOnScreenItems does not.
    /// </summary>
    private CreativityLabScrollerData m_CurrentData;

    /// <summary>
    /// Only one callback is held for each direction, so a second Show or Hide before the animation
    /// ends replaces the earlier callback.
    /// </summary>
    private Action m_OnPanelShown;
    private Action m_OnPanelHidden;

    /// <summary>
    /// Reused buffer for drop zone box casts; hits beyond its 20 slots are not returned.
    /// </summary>
    private RaycastHit2D[] m_DropHits = new RaycastHit2D[20];

    #endregion

    /// <summary>
    /// Initializes the scroller with the given data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void Initialize(CreativityLabScrollerData data, CreativityLabState.eItemType itemType, StoreLauncher storeLauncher, List<Material> sharedMaterials)
	{
        // On null data the method logs and returns, so any earlier data and layout stay as they
        // were.
        if (data == null)
        {
            Debug.LogError("Null data.");
            return;
        }

        m_CurrentData = data;

        // Example: left buffer 10, 3 columns of width 100 and right buffer 20 give a background x
        // scale of 330.
        SetupBackground(data.NumberOfColums, data.TileWidth);

        SetupUIPanel(data.NumberOfColums, data.TileWidth);

		// The tiles must be positioned before SetupScrollController, because that method reads
		// their world positions to set the scroll limits.
		SetupTiledItems(data, itemType, m_LabContext.GetItemInfosOfType(itemType), storeLauncher, sharedMaterials);

        SetupScrollController(data);
    }

    /// <summary>
    /// Shows the scroller.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    public void ShowScroller(Action onComplete)
    {
        m_OnPanelShown = onComplete;
        // Completion runs from OnPanelAnimationComplete after the show animation, once the list
        // has been scrolled to the top.
        m_Panel.Show(true, true);
    }

    /// <summary>
    /// Hides the scroller.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    public void HideScroller(Action onComplete)
    {
        // Tile touches and scrolling are stopped before the hide animation starts, so nothing can
        // be dragged while the panel slides out.
        TurnOffTileButtons();
        m_ScrollController.StopScrolling();
        m_OnPanelHidden = onComplete;
        m_Panel.Hide(true, true);
    }

    /// <summary>
    /// Gets the items that are between the top and bottom limits.
    /// </summary>
    /// <returns>The on screen items.</returns>
    public List<CreativityLabScrollerDataItem> GetOnScreenItems(bool includeLocked)
    {
        List<CreativityLabScrollerDataItem> retVal = new List<CreativityLabScrollerDataItem>();

        // Needs Initialize to have set m_CurrentData; the loop compares each item's world y
        // against both limits.
        for (int j = 0; j < m_CurrentData.Items.Count; j++)
        {
            // Both bounds are strict, so an item whose pivot sits exactly on a limit is left out.
            if (m_CurrentData.Items[j].transform.position.y < m_TopLimit.position.y)
            {
                if (m_CurrentData.Items[j].transform.position.y > m_BottomLimit.position.y)
                {
                    if (m_CurrentData.Items[j].IsAvailable || includeLocked)
                    {
                        retVal.Add(m_CurrentData.Items[j]);
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Cleanup.
    /// </summary>
    public void Clean()
	{
		// Destroys each item's GameObject and then the data object, and clears the reference so
		// later calls do nothing.
		if (m_CurrentData != null)
		{
			for (int i = 0; i < m_CurrentData.Items.Count; i++)
			{
				Destroy(m_CurrentData.Items[i].gameObject);
			}

			Destroy(m_CurrentData.gameObject);
			m_CurrentData = null;
		}
	}

    /// <summary>
    /// Sets up the background.
    /// </summary>
    /// <param name="numColumns">Number columns.</param>
    /// <param name="tileWidth">Tile width.</param>
    private void SetupBackground(int numColumns, float tileWidth)
	{
		Vector3 temp = m_ScrollerBackground.transform.localScale;
        temp.x = m_LeftBuffer + (numColumns * tileWidth) + m_RightBuffer;
        m_ScrollerBackground.transform.localScale = temp;

        temp = m_ScrollerBackground.transform.localPosition;
        // Shifts the background by half its width, positive on the left side and negative on the
        // right; for a width of 330 that is 165 or -165.
        temp.x = m_ScrollerBackground.transform.localScale.x / 2;
        if (!m_IsLeftSide)
        {
            temp.x *= -1f;
        }
        m_ScrollerBackground.transform.localPosition = temp;
    }

    /// <summary>
    /// Sets up the UI panel.
    /// </summary>
    /// <param name="numColumns">Number columns.</param>
    /// <param name="tileWidth">Tile width.</param>
    private void SetupUIPanel(int numColumns, float tileWidth)
	{
		//Set up UI Panel animation position by subtracting away its width.
        float totalScrollerWidth = m_LeftBuffer + (numColumns * tileWidth) + m_RightBuffer + PANEL_BUFFER;
        // With the numbers used above, the hidden offset is 330 + 50 = 380, which becomes -380 on
        // the left side so the panel hides off that edge.
        m_Panel.m_HiddenPositionDiff = new Vector3(m_IsLeftSide ? -totalScrollerWidth : totalScrollerWidth, 0f, 0f);
        m_Panel.PanelAnimationComplete = OnPanelAnimationComplete;
        // The panel starts hidden, so ShowScroller always animates it in from the offset.
        m_Panel.HideImmediate();
    }

    /// <summary>
    /// Sets up the tiled items.
    /// </summary>
    /// <param name="data">Data.</param>
    private void SetupTiledItems(CreativityLabScrollerData data, CreativityLabState.eItemType itemType, TruckLayoutBuilder.TruckItemInfo[] itemInfos, StoreLauncher storeLauncher, List<Material> sharedMaterials)
	{
        // Parenting the data under the scroll target without keeping world position makes all
        // tiles move with the scroll.
        data.transform.SetParent(m_ScrollController.ScrollTarget, false);

        // Example: 7 items in 3 columns give ceil(7/3) = 3 rows, and the last row is partly
        // filled.
        int numRows = Mathf.CeilToInt((float)data.Items.Count / data.NumberOfColums);

        Vector3 position = Vector3.zero;
        for (int row = 0; row < numRows; row++)
        {
            for (int column = 0; column < data.NumberOfColums; column++)
			{
				// Skips the empty cells of a partly filled last row; items are indexed in
				// row-major order as row * columns + column.
				if (((row * data.NumberOfColums) + column) < data.Items.Count)
  				{
					position = data.Items[(row * data.NumberOfColums) + column].transform.localPosition;
					if (m_IsLeftSide)
					{
						// Left side: columns grow outward from the buffer. With buffer 10 and
						// width 100, column 0 is at x = 60 and column 2 at x = 260.
						position.x = m_LeftBuffer + (data.TileWidth / 2) + (column * data.TileWidth);
					}
					else
					{
                        // Right side: columns are counted back from the right buffer. With 3
                        // columns, buffer 20 and width 100, column 2 is at x = -70 and column 0 at
                        // x = -270.
                        position.x = -m_RightBuffer - (data.TileWidth / 2) - ((data.NumberOfColums - 1 - column) * data.TileWidth);
                    }
					// Rows step down by one tile height from the top limit's y, with each tile
					// centered half a tile height below its row's top edge.
					position.y = m_TopLimit.position.y - (data.TileHeight / 2) - (data.TileHeight * row);

					string identifier = TelraTia.Extensions.EnumExtensions.AssetNameToEnum(data.Items[(row * data.NumberOfColums) + column].ItemId);
					TruckLayoutBuilder.TruckItemInfo itemInfo = null;

					// Scans every info, so the last match wins; if nothing matches, the item is
					// initialized with a null info.
					for (int i = 0; i < itemInfos.Length; i++)
					{
						if ((string)itemInfos [i].FoodItemId == identifier)
						{
							itemInfo = itemInfos [i];
						}
					}

					// Gives every tile the same set of callbacks, which routes its taps and drags
					// back into this class.
					data.Items[(row * data.NumberOfColums) + column].Initialize(position, itemInfo, itemType, sharedMaterials, OnItemTapped, OnItemDragged, OnItemDragEnd, OnItemReturnedToPosition, storeLauncher);
                }
            }
        }
    }

    /// <summary>
    /// Sets up the scroll controller.
    /// </summary>
    /// <param name="data">Data.</param>
    private void SetupScrollController(CreativityLabScrollerData data)
    {
        Vector3 topLimit = m_ScrollController.transform.position;
        Vector3 bottomLimit = m_ScrollController.transform.position;
        // The drag area covers only the tile columns, without the buffers.
        float dragAreaWidth = data.NumberOfColums * data.TileWidth;
        Vector3 dragAreaPos = m_ScrollController.transform.localPosition;
        if (m_IsLeftSide)
        {
            // Centers the drag area over the columns. Example: width 300 and left buffer 10 shift
            // it by +160; on the right side the shift uses the right buffer and is negative.
            dragAreaPos.x += (dragAreaWidth / 2) + m_LeftBuffer;
        }
        else
        {
            dragAreaPos.x -= (dragAreaWidth / 2) + m_RightBuffer;
        }

        

        // Item 0 is the top-left tile and the last item is in the bottom row, so together they
        // span the scroll range; with no items, both limits stay at the controller's position.
        if (data.Items.Count > 0)
        {
            topLimit.y = data.Items[0].transform.position.y + (data.TileHeight / 2);
            bottomLimit.y = data.Items[data.Items.Count - 1].transform.position.y - (data.TileHeight / 2);
        }

        // The controller calls back when a scroll cancels touches and again when the scroll touch
        // ends, so tile touches can be stopped and resumed.
        m_ScrollController.Initialize(topLimit, bottomLimit, dragAreaPos, dragAreaWidth, OnScrollReachedTouchCancel, OnScrollTouchEnd);
    }

    /// <summary>
    /// Turns off tile buttons.
    /// </summary>
    private void TurnOffTileButtons()
    {
        if (m_CurrentData != null)
        {
            for (int j = 0; j < m_CurrentData.Items.Count; j++)
            {
                m_CurrentData.Items[j].StopTouches();
            }
        }
    }

    #region Event Delegates

    /// <summary>
    /// Raises the scroll reached touch cancel event.
    /// </summary>
    private void OnScrollReachedTouchCancel()
    {
        // Called by the scroll controller when a scroll takes over the touch, so tiles stop
        // reacting while the list moves.
        if (m_CurrentData != null)
        {
            for (int j = 0; j < m_CurrentData.Items.Count; j++)
            {
                m_CurrentData.Items[j].StopTouches();
            }
        }
    }

    /// <summary>
    /// Raises the scroll touch end event.
    /// </summary>
    private void OnScrollTouchEnd()
    {
        if (m_CurrentData != null)
        {
            for (int j = 0; j < m_CurrentData.Items.Count; j++)
            {
                // Lets the tiles take touches again once the scroll touch has ended.
                m_CurrentData.Items[j].ResumeTouches();
            }
        }
    }
    /// <summary>
    /// Handle tap of item.
    /// </summary>
    /// <param name="item"></param>
    private void OnItemTapped(CreativityLabScrollerDataItem item)
    {
        ApplianceScrollDataItem appliance = item as ApplianceScrollDataItem;
        // A tap toggles the item: an unselected item is placed and a selected one is removed, and
        // appliances go through their own context calls.
        if (!item.IsSelected)
        {
            if (appliance != null)
            {
                m_LabContext.PlaceAppliance(appliance);
            }
            else
            {
                m_LabContext.PlaceItem(item);
            }
        }
        else
        {
            if (appliance != null)
            {
                m_LabContext.RemoveAppliance(appliance);
            }
            else
            {
                m_LabContext.RemoveItem(item);
            }
        }

        // Cancelling every touch afterwards keeps the same touch from going on to drag or scroll.
        TouchManager.Instance.CancelAllTouches();
    }

    /// <summary>
    /// Handle item dragged.
    /// </summary>
    /// <param name="item"></param>
    private void OnItemDragged(CreativityLabScrollerDataItem item)
    {
        //Disable scrolling when touch is dragging
        m_ScrollController.StopScrolling();
    }

    /// <summary>
    /// Handle item drag ended.
    /// </summary>
    /// <param name="item"></param>
    private void OnItemDragEnd(CreativityLabScrollerDataItem item)
    {
        if (m_CurrentData != null)
        {
            for (int j = 0; j < m_CurrentData.Items.Count; j++)
            {
                // While another item is still being dragged, the method returns at once, leaving
                // scrolling stopped and this item where it is.
                if (m_CurrentData.Items[j] != item && m_CurrentData.Items[j].TouchState == CreativityLabScrollerDataItem.eTouchState.DRAGGED)
                {
                    return;
                }
            }
        }

        m_ScrollController.ResumeScrolling();

        //Check to see if the item was dragged over any drop boxes.
        if (!TryFindDropZone(item))
        {
            OnItemTapped(item);
        }
        // The tile snaps back to its grid slot whatever the result, because placement is handled
        // through the context.
        item.SnapToOriginalPosition();
    }

    /// <summary>
    /// Handle retuned to position.
    /// </summary>
    /// <param name="item"></param>
    private void OnItemReturnedToPosition(CreativityLabScrollerDataItem item)
    {
    }

    /// <summary>
    /// Handle finishing appearing/disappearing.
    /// </summary>
    /// <param name="isHidden"></param>
    private void OnPanelAnimationComplete(bool isHidden)
    {
        // Hiding only runs the stored callback; showing first scrolls the list to the top.
        if (isHidden == true)
        {
            if (m_OnPanelHidden != null)
            {
                m_OnPanelHidden();
            }
        }
        else
        {
            m_ScrollController.ScrollToTop();

            if (m_OnPanelShown != null)
            {
                m_OnPanelShown();
            }
        }
    }

    #endregion

    /// <summary>
    /// Try to find a drop zone for item that was just dragged.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool TryFindDropZone(CreativityLabScrollerDataItem item)
    {
        // Only unselected items look for a drop zone.
        if (!item.IsSelected)
        {
            // Casts a 150 by 150 box with no movement at the item's world position, and collects
            // up to 20 overlapping colliders.
            int hit = Physics2D.BoxCastNonAlloc(item.transform.position, new Vector2(150, 150), 0f, Vector2.zero, m_DropHits);

            CreativityLabScrollDataDrop dropZone = null;
            for (int i = 0; i < hit; i++)
            {
                CreativityLabScrollDataDrop drop = m_DropHits[i].transform.gameObject.GetComponent<CreativityLabScrollDataDrop>();
                if (drop != null)
                {
                    if (drop.ItemType == item.ItemType)
                    {
                        // Among the zones that match the item's type, keeps the one whose center
                        // is nearest to the item.
                        if (dropZone == null || Vector2.Distance(drop.CenterPosition, item.transform.position) < Vector2.Distance(dropZone.CenterPosition, item.transform.position))
                        {
                            dropZone = drop;
                        }
                    }
                }
            }

            if (dropZone != null)
            {
                // Appliances are placed without a slot, while other items go into the chosen
                // zone's slot number.
                if (item is ApplianceScrollDataItem)
                {
                    m_LabContext.PlaceAppliance(item as ApplianceScrollDataItem);
                }
                else
                {
                    m_LabContext.PlaceItem(item, dropZone.SlotNumber);
                }

                return true;
            }
        }

        return false;
    }
}
