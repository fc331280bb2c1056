using UnityEngine;

public abstract class TouchableItem : Subject, ITouchable, IHintable {
	public enum eTouchState{
		TOUCH_BEGIN,
		TOUCH_MOVED,
		TOUCH_END
	}
	[SerializeField]
	protected HintManager.eHintPriority m_HintPriority;
	public HintManager.eHintPriority HintPriority { get { return m_HintPriority; }}
	[SerializeField]
	protected bool m_ResizeCollder = true;
	protected Collider2D m_Collider;
	public Collider2D Collider { get { return m_Collider; } }
	
	
	
	
	private TouchableComponent m_TouchableComponent;
	
	protected virtual Vector4 BoundEdgesBuffer { get { return Vector4.zero; } }
	private bool m_IsInitialized = false;


	protected virtual TouchableComponent.TouchableComponentState TouchState {
		get {
			// Without a registered component the state reads as TouchCancel.
			return m_TouchableComponent != null ? m_TouchableComponent.m_TouchComponentState : TouchableComponent.TouchableComponentState.TouchCancel;
		}
	}

	protected virtual void Awake () {
		Initialize();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		// The instance is checked first so that destruction does not touch a HintManager that is
		// already gone.
		if (SingletonComponent<HintManager>.IsInstanceNull == false) {
			SingletonComponent<HintManager>.Instance.UnregisterHintable(this);
		}
		UnregisterTouches();
	}
	
	public virtual bool OnTouchBegan(TouchEvent evt){
		NotifyObservers(eTouchState.TOUCH_BEGIN);
		return true;
	}
	
	public virtual void OnTouchMoved(TouchEvent evt){
		NotifyObservers(eTouchState.TOUCH_MOVED);
	}
	
	public virtual void OnTouchEnded(TouchEvent evt){
		NotifyObservers(eTouchState.TOUCH_END);
	}

	protected virtual void RegisterTouches(){
		if(m_TouchableComponent == null){
			// The null check keeps repeated calls from registering a second handler.
			m_TouchableComponent = new TouchableComponent(this, true);
			m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.High);
			m_TouchableComponent.getTouchHandler().m_swallowsTouches = true;
			m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = true;
			m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches = true;
		}
	}

	protected virtual void UnregisterTouches(){
		if(m_TouchableComponent != null){
			m_TouchableComponent.UnregisterTouchComponent();
			m_TouchableComponent = null;
		}
	}

	public virtual void Enable(){
		// Initialize runs first so that the collider and touch component exist even if this is
		// called before Awake.
		Initialize();

		this.enabled = true;
		m_Collider.enabled = true;
		m_TouchableComponent.getTouchHandler().m_IsEnabled = true;
	}

	public virtual void Disable(){
		Initialize();

		this.enabled = false;
		m_Collider.enabled = false;
		m_TouchableComponent.getTouchHandler().m_IsEnabled = false;
	}

	public void PositionWithinBounds(Bounds boundingLimits, Vector3 lossyScale, float maxScaleFactor = 2f) {
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		Bounds bounds = m_Collider.bounds;
		bool isFirst = true;
		// Takes the union of all non-particle renderer bounds; with none, the collider's bounds
		// are used.
		foreach (Renderer rendererComp in renderers) {
			if (rendererComp.GetComponent<ParticleSystem>() != null) {
				continue;
			}
			if (isFirst) {
				isFirst = false;
				bounds = rendererComp.bounds;
			} else {
                bounds.Encapsulate(rendererComp.bounds);
			}
		}

		// Uses the tighter axis so the item fits both ways; limits of 4x2 and bounds of 2x2 give
		// min(2, 1) = 1. A zero width gives infinity, which maxScaleFactor then caps.
		float mRescaleFactor = Mathf.Min(boundingLimits.size.x / GetBoundingWidth(bounds), boundingLimits.size.y / bounds.size.y);
		
		this.transform.localScale *= Mathf.Min(mRescaleFactor, maxScaleFactor);
        // The offset is computed from the bounds measured before rescaling.
        this.transform.position += GetBoundingOffset(bounds, boundingLimits, lossyScale);
	}

	public virtual void ResizeCollider() {
		if (m_ResizeCollder == true) {
			ResizeCollider(m_Collider, this.GetComponentsInChildren<Renderer>(), Vector3.zero, BoundEdgesBuffer);
		}
	}

	/// <summary>
	/// Resize the given collider to fit the given renderers
	/// </summary>
	/// <param name="collider">The collider to resize</param>
	/// <param name="renderersToEncaspulate">The renderers to fit to</param>
	/// <param name="minBounds">The minimum size the collider should have</param>
	/// <param name="boundEdgesBuffer">An offset to fit to for each edge of the bounds</param>
	static public void ResizeCollider(Collider2D collider, Renderer[] renderersToEncaspulate, Vector3 minBounds = default(Vector3), Vector4 boundEdgesBuffer = default(Vector4))
	{
		// A disabled collider is left unchanged.
		if (collider != null && collider.enabled) {
			Bounds lBounds = collider.bounds;
			bool isFirst = true;
			foreach (Renderer rendererComp in renderersToEncaspulate) {
				if (rendererComp is ParticleSystemRenderer) {
					continue;
				}
				if (isFirst) {
					isFirst = false;
					lBounds = rendererComp.bounds;
				} else {
					lBounds.Encapsulate(rendererComp.bounds);
				}
			}

			// The size of the collider can't be smaller than the only bounds
			Vector3 size = Vector3.zero;
			// The buffer components are left (x), right (y), top (z) and bottom (w); a minimum
			// size from minBounds still wins.
			size.x = Mathf.Max(minBounds.x, lBounds.size.x + boundEdgesBuffer.x + boundEdgesBuffer.y);
			size.y = Mathf.Max(minBounds.y, lBounds.size.y + boundEdgesBuffer.z + boundEdgesBuffer.w);
			size.z = Mathf.Max(minBounds.z, lBounds.size.z);
			lBounds.size = size;
			Vector3 center = lBounds.center;
			// Shifts the centre toward the larger side; a buffer of (1, 3, 0, 0) widens by 4 and
			// moves the centre +1 in x.
			center.x += -boundEdgesBuffer.x / 2 + boundEdgesBuffer.y / 2;
			center.y += boundEdgesBuffer.z / 2 - boundEdgesBuffer.w / 2;
			lBounds.center = center;

			ResizeColliderTo(collider, lBounds, Vector3.zero);
		}
	}

	/// <summary>
	/// Resizes the collider ( Must be a BoxCollider2D or a PolygonCollider2D ).
	/// </summary>
	/// <param name="collider">Collider to rescale</param>
	/// <param name="bounds">Bounds to rescale to</param>
	/// <param name="positionOffset">An additional offset to position, applied after the normal base logic to position</param>
	static public void ResizeColliderTo(Collider2D collider, Bounds bounds, Vector2 positionOffset) {
		// any game or touch logic is tied to our collider, so we should constantly update it to fit to the latest and greatest bounding size and offset.
		if (collider != null) {
			// Converts world bounds into collider-local units by dividing by lossyScale; rotation
			// is ignored, and a zero scale axis divides by zero.
			Vector2 boundsCenterOffsetWorld = new Vector2(
				(bounds.center.x - collider.transform.position.x) / collider.transform.lossyScale.x,
				(bounds.center.y - collider.transform.position.y) / collider.transform.lossyScale.y
				);
			Vector2 boundsSizeWorld = new Vector2(
				bounds.size.x / collider.transform.lossyScale.x,
				bounds.size.y / collider.transform.lossyScale.y
				);

			if (collider is BoxCollider2D) {
				BoxCollider2D boxCollider = collider as BoxCollider2D;
				boxCollider.offset = boundsCenterOffsetWorld + positionOffset;
				boxCollider.size = boundsSizeWorld;
			} else if (collider is PolygonCollider2D) {
				PolygonCollider2D polyCollider = collider as PolygonCollider2D;
				// Corners in order: top-left, bottom-left, bottom-right, top-right.
				polyCollider.points = new Vector2[] {
					new Vector2(boundsCenterOffsetWorld.x - boundsSizeWorld.x * 0.5f, boundsCenterOffsetWorld.y + boundsSizeWorld.y * 0.5f) + positionOffset,
					new Vector2(boundsCenterOffsetWorld.x - boundsSizeWorld.x * 0.5f, boundsCenterOffsetWorld.y - boundsSizeWorld.y * 0.5f) + positionOffset,
					new Vector2(boundsCenterOffsetWorld.x + boundsSizeWorld.x * 0.5f, boundsCenterOffsetWorld.y - boundsSizeWorld.y * 0.5f) + positionOffset,
					new Vector2(boundsCenterOffsetWorld.x + boundsSizeWorld.x * 0.5f, boundsCenterOffsetWorld.y + boundsSizeWorld.y * 0.5f) + positionOffset
				};
			} else {
				Debug.LogWarning("TouchableItem: Can't resize anything else than a BoxCollider2D or a PolygonCollider2D");
			}
		}
	}

	protected void Initialize() {
		if (m_IsInitialized == false) {
			// Use a collider found in children (in case there is no collider on this object
			m_Collider = this.gameObject.GetComponentInChildren<Collider2D>(true);
			// Add a BoxCollider2D if no collider has been found
			if(m_Collider == null){
				m_Collider = this.gameObject.AddComponent<BoxCollider2D>();
			}

			// Initial resize of the collider
			ResizeCollider();

			RegisterTouches();

			OnInitialize();

			// The flag is set last, so it is only set once OnInitialize returns.
			m_IsInitialized = true;
		}
	}

	protected virtual void OnInitialize() {
		// Calls Instance directly, so a HintManager must exist when the item initializes.
		SingletonComponent<HintManager>.Instance.RegisterHintable(this);
	}

	protected virtual float GetBoundingWidth(Bounds rendererBounds) {
		return rendererBounds.size.x;
	}

	protected virtual Vector3 GetBoundingOffset(Bounds rendererBounds, Bounds boundingLimits, Vector3 lossyScale) {
		return new Vector3(
			(boundingLimits.center.x - rendererBounds.center.x) / (lossyScale.x / this.transform.lossyScale.x),
			(boundingLimits.center.y - rendererBounds.center.y) / (lossyScale.y / this.transform.lossyScale.y),
			0);
	}

	/// <summary>
	/// Resizes the collider ( Must be a BoxCollider2D or a PolygonCollider2D ).
	/// </summary>
	/// <param name="bounds">Bounds to rescale to</param>
	/// <param name="positionOffset">An additional offset to position, applied after the normal base logic to position</param>
	protected void ResizeColliderTo(Bounds bounds, Vector2 positionOffset) {
		ResizeColliderTo(m_Collider, bounds, positionOffset);
	}

	#region IHintable
	public virtual void PlayDropZoneHint(TouchableItem item) {}
	public virtual void StopDropZoneHint(TouchableItem item) {}

	public virtual bool PlayReminderHint() {
		return false;
	}

	public virtual void StopReminderHint() {}
	#endregion
}
