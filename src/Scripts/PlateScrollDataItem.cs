/*
 * One plate in a scrolling gallery. It accepts a dropped treat, flattens it into up to three
 * screenshot layers, and keeps those textures in the gallery entry for its index. Initialize picks
 * the plate sprite, wires the drop zone and slot callbacks, hides the layer renderers and loads
 * any saved textures; a loaded texture marks the plate filled. A verified drop slots the treat,
 * which captures and saves the layers and raises OnFoodItemSlotted. Unslotting deletes the saved
 * data and raises OnFoodItemUnslotted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlateScrollDataItem : ScrollDataItem
{       
    private const string DEFAULT_LAYER = "Default";

    private Action<PlateScrollDataItem> m_OnItemSlotted;
    private Action m_OnItemUnslotted;

    [Header("Assets")]
    [SerializeField]
    private AlriLix m_PlateTop = null;

    [SerializeField]
    private System.Collections.Generic.List<string> m_PlateTopSpriteNames = null;

    [Header("Treat")]
    [SerializeField]
    private DropZone m_DropZone = null;

    [SerializeField]
    private PlateFoodItemSlot m_TreatSlot = null;

    [SerializeField]
    private AudioClip m_TreatDropSfx = null;

    [Header("Screenshot")]
    [SerializeField]
    private Camera m_Camera = null;

    [SerializeField]
    private Renderer m_FrontRenderer = null;

    [SerializeField]
    private Renderer m_MiddleRenderer = null;

    [SerializeField]
    private Renderer m_BackRenderer = null;
    
    /// <summary>
    /// Set when a treat is slotted or saved textures load, and cleared on unslot. It blocks further
    /// drops in VerifyItemDrop.
    /// </summary>
    private bool m_IsSlotFilled = false;
    /// <summary>
    /// Cleared by LockTreat and reset to true by DestroySlottedItem. IsEdible needs both this and
    /// the filled flag.
    /// </summary>
    private bool m_TreatCanBeEaten = true;
    /// <summary>
    /// Gallery entry for this plate's index, holding the saved layer textures.
    /// </summary>
    private GalleryItemData m_GalleryItemData = null;

//- PROPERTIES --------------------------------------------------------- 

    public event Action<PlateScrollDataItem> OnFoodItemSlotted
    {
            // Removing before adding keeps each handler subscribed at most once, so subscribing
            // twice does not make it fire twice.
            add
            {
                    m_OnItemSlotted -= value;
                    m_OnItemSlotted += value;
            }
            remove
            {
                    m_OnItemSlotted -= value;
            }
    }
    
    public event Action OnFoodItemUnslotted
    {
            add
            {
                    // Same at-most-once subscription as OnFoodItemSlotted.
                    m_OnItemUnslotted -= value;
                    m_OnItemUnslotted += value;
            }
            remove
            {
                    m_OnItemUnslotted -= value;
            }
    }
    
    public bool IsSlotFilled
    {
        get { return this.m_IsSlotFilled; }
    }

    public bool IsEdible
    {
        get { return this.m_IsSlotFilled && this.m_TreatCanBeEaten; }
    }

    public Transform TreatAnchor
    {
        get { return this.m_DropZone.transform; }
    }

    public Renderer MiddleRenderer
    {
        get { return this.m_MiddleRenderer; }
    }

//- METHODS --------------------------------------------------------- 

    private void OnDestroy()
    {
            // Undoes the three subscriptions made in Initialize. Delegates built from the same
            // method and target compare equal, so these removals match them.
            if (this.m_DropZone != null)
            {
                this.m_DropZone.OnDropZoneVerification -= new DropZone.VerifyDropZoneDelegate(this.VerifyItemDrop);
                this.m_DropZone.OnItemHovering -= new DropZone.ItemHoveringDelegate(this.OnItemHovering);
                this.m_DropZone.OnItemDropped -= new DropZone.ItemDroppedDelegate(this.OnItemDropped);
            }
    }
    
    public void Initialize(int index)
    {       
        // Sprite names cycle by index: with 3 names, index 4 picks name 1. An empty list keeps the
        // current sprite.
        if (this.m_PlateTopSpriteNames.Count > 0)
        {
            this.m_PlateTop.SwitchSprite(this.m_PlateTopSpriteNames[index % this.m_PlateTopSpriteNames.Count]);
        }
        
        this.m_DropZone.OnDropZoneVerification += new DropZone.VerifyDropZoneDelegate(this.VerifyItemDrop);
        this.m_DropZone.OnItemHovering += new DropZone.ItemHoveringDelegate(this.OnItemHovering);
        this.m_DropZone.OnItemDropped += new DropZone.ItemDroppedDelegate(this.OnItemDropped);
        this.m_TreatSlot.Initialize(this.OnItemSlotted, this.OnItemUnslotted);
        
        // The camera only renders when the screenshot helper asks for a capture, and each layer
        // renderer stays hidden until it receives a texture.
        this.m_Camera.enabled = false;
        this.m_FrontRenderer.gameObject.SetActive(false);
        this.m_MiddleRenderer.gameObject.SetActive(false);
        this.m_BackRenderer.gameObject.SetActive(false);
        
        this.m_GalleryItemData = GalleryItemManager.Instance.GetGalleryItem(index);
        if (this.m_GalleryItemData == null)
        {
            // Add new GalleryItem, since an individual slot may not have one saved
            GalleryItemManager.Instance.AddToGallery(null, null);
            
            // Retry to get GalleryItem
            this.m_GalleryItemData = GalleryItemManager.Instance.GetGalleryItem(index);
        }
        
        // Runs after the gallery entry is resolved, so textures saved for this index reappear and
        // the plate counts as filled again.
        this.LoadScreenshots();
    }
    
    public void DestroySlottedItem()
    {
        // The item is read before unslotting so it can still be destroyed after the slot releases
        // it.
        FoodItem foodItem = this.m_TreatSlot.Item;
        
        this.m_TreatSlot.UnslotItem();
        
        if (foodItem != null)
        {
            GameObject.Destroy(foodItem.gameObject);
        }
        // The unslot above already triggered OnItemUnslotted, which deleted the saved data and
        // cleared the filled flag. Here the lock and the three renderers are reset.
        this.m_TreatCanBeEaten = true;
        
        this.m_FrontRenderer.gameObject.SetActive(false);
        this.m_FrontRenderer.material.mainTexture = null;
        this.m_MiddleRenderer.gameObject.SetActive(false);
        this.m_MiddleRenderer.material.mainTexture = null;
        this.m_BackRenderer.gameObject.SetActive(false);
        this.m_BackRenderer.material.mainTexture = null;
    }

    public void LockTreat()
    {
        this.m_TreatCanBeEaten = false;
    }

    public List<Color> GetTreatColors()
    {
        List<Color> colors = new List<Color>();

        // Only a Texture2D middle layer is sampled; in any other case the list comes back empty.
        if (this.m_MiddleRenderer != null && this.m_MiddleRenderer.material != null && this.m_MiddleRenderer.material.mainTexture != null && this.m_MiddleRenderer.material.mainTexture is Texture2D)
        {
            Color[] pixels = (this.m_MiddleRenderer.material.mainTexture as Texture2D).GetPixels();

            List<Color> nonTransparentPixels = new List<Color>();
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].a > 0)
                {
                    nonTransparentPixels.Add(pixels[i]);
                }
            }

            // Picks three random pixels with alpha above zero, with replacement, so a colour may
            // repeat. A fully transparent texture gives an empty list.
            if (nonTransparentPixels.Count > 0)
            {
                colors.Add(nonTransparentPixels[UnityEngine.Random.Range(0, nonTransparentPixels.Count)]);
                colors.Add(nonTransparentPixels[UnityEngine.Random.Range(0, nonTransparentPixels.Count)]);
                colors.Add(nonTransparentPixels[UnityEngine.Random.Range(0, nonTransparentPixels.Count)]);
            }
        }

        return colors;
    }
    
    public void HideEdibleLayers()
    {
        this.m_MiddleRenderer.gameObject.SetActive(false);
    }
    
    private void VerifyItemDrop(DraggableItem item, Action<bool> acceptance)
    {
            if (acceptance != null)
            {
                    // The filled flag also covers plates filled from saved textures, whose slot
                    // holds no item, so a loaded plate refuses new drops.
                    acceptance(this.m_TreatSlot.Item == null && !this.m_TreatSlot.Lock && item is TreatContainer && (item as TreatContainer).FoodItems.Count > 0 && !this.m_IsSlotFilled);
            }
    }
    
    private void OnItemHovering(DraggableItem item, bool isHovering)
    {
    }
        
    private void OnItemDropped(DraggableItem item)
    {
        // Verification has already required a TreatContainer, and slotting it calls back into
        // OnItemSlotted through the slot.
        this.m_TreatSlot.SlotItem(item as FoodItem);
        AudioManager.Instance.PlaySFX(this.m_TreatDropSfx);
        SingletonComponent<HintManager>.Instance.StopReminder(HintManager.eReminderType.HAND_HINTS);
    }
    
    private void OnItemSlotted()
    {
        // Capture must come before saving, because SaveScreenshots reads the textures now on the
        // layer renderers.
        this.SetScreenshots();
        this.SaveScreenshots();
        
        this.m_IsSlotFilled = true;
        
        if (this.m_OnItemSlotted != null)
        {
                this.m_OnItemSlotted(this);
        }
    }
    
    private void OnItemUnslotted()
    {
        this.DeleteScreenshots();

        this.m_IsSlotFilled = false;

        if (m_OnItemUnslotted != null)
        {
            m_OnItemUnslotted();
        }
    }
    
    private void SetScreenshots()
    {
        // An edible container is captured as a single middle layer. Any other container is split
        // by depth into back, middle and front layers, each captured separately.
        TreatContainer treatContainer = this.m_TreatSlot.Item as TreatContainer;

        if (treatContainer != null)
        {
            Vector3 scale = Vector3.zero;
            Texture2D screenshotTexture = null;
            
            if (treatContainer.IsEdible)
            {
                screenshotTexture = PlateScreenshotHelper.GetScreenshotTexture(m_Camera, this.m_TreatSlot.Item.GetComponentsInChildren<Renderer>(), m_DropZone.transform, (int)treatContainer.MiddleScale.x, (int)treatContainer.MiddleScale.y);
                this.SetRendererProperties(m_MiddleRenderer, screenshotTexture);
                this.m_MiddleRenderer.gameObject.SetActive(true);
            }
            else
            {
                Renderer[] renderers = treatContainer.DraggedVisual.GetComponentsInChildren<Renderer>();
                var frontRenderers = new List<Renderer>();
                var backRenderers = new List<Renderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Renderers on the dragged visual with a smaller z than the slotted item form
                    // the front layer, and larger z the back layer. Those at equal z join neither.
                    if (renderers[i].transform.position.z < this.m_TreatSlot.Item.transform.position.z)
                    {
                        frontRenderers.Add(renderers[i]);
                    }
                    else if (renderers[i].transform.position.z > this.m_TreatSlot.Item.transform.position.z)
                    {
                       backRenderers.Add(renderers[i]);
                    }
                }

                // The middle layer is every renderer under the container not already taken by the
                // front or back group.
                var middleRenderers = new List<Renderer>(treatContainer.GetComponentsInChildren<Renderer>());
                middleRenderers.RemoveAll(x => frontRenderers.Contains(x) || backRenderers.Contains(x));
                


                int defaultLayer = LayerMask.NameToLayer(PlateScrollDataItem.DEFAULT_LAYER);

                if (backRenderers.Count > 0)
                {
                    screenshotTexture = PlateScreenshotHelper.GetScreenshotTexture(m_Camera, backRenderers.ToArray(), m_DropZone.transform, (int)treatContainer.BackScale.x, (int)treatContainer.BackScale.y, true);

                    this.SetRendererProperties(m_BackRenderer, screenshotTexture);
                    this.m_BackRenderer.gameObject.SetActive(true);
                }

                // The helper moved these renderers to the Screenshot layer. They return to Default
                // before the next group is moved there.
                for (int i = 0; i < backRenderers.Count; i++)
                {
                    backRenderers[i].gameObject.layer = defaultLayer;
                }

                if (middleRenderers.Count > 0)
                {
                    screenshotTexture = PlateScreenshotHelper.GetScreenshotTexture(m_Camera, middleRenderers.ToArray(), m_DropZone.transform, (int)treatContainer.BackScale.x, (int)treatContainer.MiddleScale.y);

                    this.SetRendererProperties(m_MiddleRenderer, screenshotTexture);
                    this.m_MiddleRenderer.gameObject.SetActive(true);
                }

                for (int i = 0; i < middleRenderers.Count; i++)
                {
                    middleRenderers[i].gameObject.layer = defaultLayer;
                }

                if (frontRenderers.Count > 0)
                {
                    screenshotTexture = PlateScreenshotHelper.GetScreenshotTexture(m_Camera, frontRenderers.ToArray(), m_DropZone.transform, (int)treatContainer.BackScale.x, (int)treatContainer.FrontScale.y, true);

                    this.SetRendererProperties(m_FrontRenderer, screenshotTexture);
                    this.m_FrontRenderer.gameObject.SetActive(true);
                }
            }
        }
        // The live treat is hidden after capture, so the layer renderers now show it.
        this.m_TreatSlot.Item.gameObject.SetActive(false);
    }

    private void SaveScreenshots()
    {
        if (m_GalleryItemData != null)
        {
            // Stores whatever the three renderers hold; a layer without a Texture2D passes null.
            m_GalleryItemData.SetTextures(m_FrontRenderer.material.mainTexture as Texture2D, m_MiddleRenderer.material.mainTexture as Texture2D, m_BackRenderer.material.mainTexture as Texture2D);
        }
    }
        
    private void LoadScreenshots()
    {
        if (m_GalleryItemData != null)
        {
            // Each saved layer that exists is shown, and any one of them marks the plate filled.
            if (m_GalleryItemData.BackTexture != null)
            {
                this.SetRendererProperties(this.m_BackRenderer, this.m_GalleryItemData.BackTexture);
                this.m_BackRenderer.gameObject.SetActive(true);
            }
            
            if (m_GalleryItemData.Thumbnail != null)
            {
                this.SetRendererProperties(this.m_MiddleRenderer, this.m_GalleryItemData.Thumbnail);
                this.m_MiddleRenderer.gameObject.SetActive(true);
            }
            
            if (m_GalleryItemData.FrontTexture != null)
            {
                this.SetRendererProperties(this.m_FrontRenderer, this.m_GalleryItemData.FrontTexture);
                this.m_FrontRenderer.gameObject.SetActive(true);
            }
            
            if (m_GalleryItemData.BackTexture != null || m_GalleryItemData.Thumbnail != null || m_GalleryItemData.FrontTexture != null)
            {
                this.m_IsSlotFilled = true;
            }
        }
    }

    private void SetRendererProperties(Renderer renderer, Texture2D texture)
    {
        if (renderer != null && texture != null)
        {
            // The renderer is scaled to the texture's pixel size and raised by half its height. A
            // 256 by 128 texture gives scale 256 by 128 and local y 64; integer division makes
            // height 129 also give 64.
            Vector3 scale = renderer.transform.localScale;
            scale.x = texture.width;
            scale.y = texture.height;
            renderer.transform.localScale = scale;
            
            Vector3 position = renderer.transform.localPosition;
            position.y = texture.height / 2;
            renderer.transform.localPosition = position;
            
            renderer.material.mainTexture = texture;
        }
    }
    
    private void DeleteScreenshots()
    {
        if (m_GalleryItemData != null)
        {
            // Runs on every unslot, including the one inside DestroySlottedItem.
            m_GalleryItemData.CleanItem();
            m_GalleryItemData.DeleteTexturesFromDisk();
        }
    }
}
