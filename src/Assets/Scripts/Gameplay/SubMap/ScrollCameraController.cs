using UnityEngine;
using System.Collections;

public class ScrollCameraController : Subject, ITouchable
{
    public const string CANCEL_TOUCHES_KEY = "CANCEL_TOUCHES";

    #region Member variables

    [SerializeField]
    protected Camera m_MovingCamera = default(Camera);
    
    [SerializeField]
    protected Camera m_GUIcamera = default(Camera);
    
    [SerializeField]
    protected Transform m_LeftLimit = default(Transform);

    [SerializeField]
    protected Transform m_RightLimit = default(Transform);
    
    #endregion

    #region sub map scrolling variables

    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

    [SerializeField]
    protected float m_MaxSpeed = 50000f;

    [SerializeField]
    protected float m_MinSpeed = 300f;

    [SerializeField]
    protected float m_Decceleration = 5000f;

    [SerializeField]
    protected float m_MinDistanceToStartDrag = 20f;

    [SerializeField]
    protected float m_MinDistanceToCancelButtons = 10f;

    protected Vector3 m_StartPosition = Vector3.zero;   
    protected Vector3 m_LastPosition = Vector3.zero;
    protected Vector3 m_PreviousPosition = Vector3.zero;
    protected Vector3 m_ScrollMomentumAddition = Vector3.zero;
    protected Vector3 m_CameraStartPos;
    protected float m_PreviousTime;
    protected float m_ScrollStartTime;
    protected float m_EndTime;
    protected bool m_IsScrolling = false;
    protected bool m_ScrollingRight;
    protected bool m_DragThresholdReached = false;
    protected float m_CurrentSpeed;
    private bool m_HandleTouches = true;
    protected UIButton[] m_Buttons;
    private TouchableComponent m_TouchComponent;
    #endregion

    #region Properties

    public bool HandleTouches
    {
        get
        {
            return m_HandleTouches;
        }
        
        set
        {
            m_HandleTouches = value;
            if ( m_HandleTouches )
            {
                m_TouchComponent.getTouchHandler().m_swallowsTouches = false;
            }
            else
            {
                m_TouchComponent.getTouchHandler().m_swallowsTouches = true;
            }
        }
    }

    public Vector3 CurrentPosition
    {
        get
        {
            return m_MovingCamera.transform.position;
        }
    }

    #endregion

    #region Unity API

    private void Awake()
    {
        if (m_MovingCamera == null)
        {
            m_MovingCamera = CameraManager.Instance.MainCamera;    
        }
        
        if (m_GUIcamera == null)
        {
            m_GUIcamera = CameraManager.Instance.GUICamera;    
        }
        m_Buttons = GetComponentsInChildren<UIButton>();
        RegisterTouchComponent();
    }
    
    private void Update()
    {
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        //scrolling momentum
        if (m_IsScrolling)
        {
            MomentumScroll();
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnregisterTouchComponent();
        m_GUIcamera = null;
        m_MovingCamera = null;
    }
    
    #endregion

    #region ITouchable Implementation

    public bool OnTouchBegan(TouchEvent evt)
	{
		
        if ( !m_HandleTouches )
        {
            return true;
        }
		m_DragThresholdReached = false;
        m_IsScrolling = false;
        
        //local copy of each frames relevant start, end and previous screen positions
        m_CameraStartPos = m_MovingCamera.transform.position;
        m_StartPosition = m_GUIcamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0));
        m_LastPosition = m_StartPosition;
        m_PreviousPosition = m_StartPosition;
        m_ScrollStartTime = Time.time;
        m_PreviousTime = m_ScrollStartTime;
        NotifyObservers(this);
		return true;
	}
    
    public void OnTouchMoved(TouchEvent evt)
	{
        if ( !m_HandleTouches )
        {
            return;
        }
        
        Vector3 movePos = m_GUIcamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0));
        
        //cancel any pressed buttons after threshold
        float distanceFromStart = Mathf.Abs(movePos.x - m_StartPosition.x);
        if(distanceFromStart > m_MinDistanceToCancelButtons)
        {
            CancelButtonTouches();
        }
        
        //threshold must be reached first before moving on screen
        if(!m_DragThresholdReached)
        {
            m_DragThresholdReached = distanceFromStart > m_MinDistanceToStartDrag;
        }
        else
        {
            
            float moveAmount = movePos.x - m_LastPosition.x;
            MoveCamera(-moveAmount);
        }
        
        //store last frames position / time for use in momentum
        m_PreviousPosition = m_LastPosition;
        m_LastPosition = movePos;
        m_ScrollStartTime = m_PreviousTime;
        m_PreviousTime = Time.time;
	}
    
    public void OnTouchEnded(TouchEvent evt)
	{
        if ( !m_HandleTouches )
        {
            return;
        }
		m_DragThresholdReached = false;
        
        //get end position
        Vector3 endPos = m_GUIcamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0));
        float timeTakenToEnd = Time.time - m_ScrollStartTime;
        float distanceToEnd = endPos.x - m_PreviousPosition.x;
        float speed = distanceToEnd / timeTakenToEnd;
        
        //if speed is under min, dont scroll with momentum
        if(Mathf.Abs(speed) > m_MinSpeed)
        {
            m_IsScrolling = true;
            
            if(speed > 0)
                m_ScrollingRight = false;
            else
                m_ScrollingRight = true;
                
            m_CurrentSpeed = Mathf.Clamp(Mathf.Abs(speed), 0, m_MaxSpeed);
            
        }
	}
	
	/// <summary>
	/// Cancel Touches that are currently being processed by this touch handler (e.g., for pushing a button)
	/// </summary>
	public void CancelTouches ()
	{
        if (m_TouchComponent != null)
        {
		    m_TouchComponent.getTouchHandler().CancelAllTouches();
        }
    }
    
    /// <summary>
    /// Snaps the camera to position.
    /// </summary>
    /// <param name="nextpos">The position to snap to.</param>
    public void SnapCameraToPos ( Vector3 nextpos )
	{
        if (m_MovingCamera != null)
        {
            iTween.Stop(m_MovingCamera.gameObject);

            if(IsValidMove(nextpos.x, true))
            {
                m_MovingCamera.transform.position = new Vector3 ( nextpos.x, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z );
            }
            else
            {
                Debug.Log("Location out of Bounds,snapped to nearest point");
            }
        }
    }
    
    public void AutoScroll ( Vector3 startPos, Vector3 endPos, float time, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad, 
                                System.Action onComplete = null, GameObject targetOncomplete = null )
    {
        startPos = SnapToNearestValidPoint(startPos);
        endPos = SnapToNearestValidPoint(endPos);

        iTween.Stop(m_MovingCamera.gameObject);
        SnapCameraToPos(startPos);
        
        Hashtable itweenHash = new Hashtable();
                
        //position argument is a Vector3F that tells the GameObject where to travel relative to the world origin
        itweenHash.Add("position", new Vector3(endPos.x, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z));
        
        //time argument is in seconds, in this case we are saying the animation should take x seconds
        itweenHash.Add("time", time);
        
        //easetype argument defines the type of animation that we are going to play
        itweenHash.Add("easetype", easeType);
        if(onComplete != null)
        {
            itweenHash.Add("oncomplete", onComplete.Method.Name);
            if(targetOncomplete != null)
            {
                itweenHash.Add("oncompletetarget", targetOncomplete);
            }
        }
        
        //start the animation using the MoveTo static function located in the iTween Class
        iTween.MoveTo(m_MovingCamera.gameObject, itweenHash);
    }
    
    public void ScrollTo ( Vector3 targetPosition, float time, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad, 
                                System.Action onComplete = null, GameObject targetOncomplete = null )
    {
        Vector3 currentPosition = m_MovingCamera.transform.position;
        AutoScroll(currentPosition, targetPosition, time, easeType, onComplete, targetOncomplete);
    }
    #endregion

    #region Private Methods

     protected virtual void RegisterTouchComponent()
     {
         //automatically register component to receive touch events for this gameObject
        m_TouchComponent =  new TouchableComponent( this, true );
        m_TouchComponent.RegisterTouchComponent( m_TouchPriority );
        
        //set this component for send & swallow multiple touches at the same time
        m_TouchComponent.getTouchHandler().m_swallowsTouches = false;
        m_TouchComponent.getTouchHandler().m_HandleMultipleTouch = true;
        m_TouchComponent.getTouchHandler().m_CancelPreviousTouches = true;
     }

     protected virtual void UnregisterTouchComponent()
     {
         if (m_TouchComponent != null)
         {
             m_TouchComponent.UnregisterTouchComponent();
             m_TouchComponent = null;
         }
     }

    #endregion
    
    #region movement/scrolling
    
    /// <summary>
    /// Checks whether the camera may move to the given x position, optionally snapping it to the nearest bound.
    /// </summary>
    /// <param name="x">The x value.</param>
    private bool IsValidMove( float x, bool snap )
    {
        if (m_MovingCamera == null)
        {
            return false;
        }
        //check if camera is in the sub map view range
        float screenWidth = m_MovingCamera.aspect * m_MovingCamera.orthographicSize;
        if(x - screenWidth < m_LeftLimit.position.x)
        {
            //hit the left bounds
            if(snap)
            {
                m_MovingCamera.transform.position = new Vector3 ( m_LeftLimit.position.x + screenWidth, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z );
            }
            return false;
        }
        else if(x + screenWidth > m_RightLimit.position.x)
        {
            //hit the right bounds
            if(snap)
            {
                m_MovingCamera.transform.position = new Vector3 ( m_RightLimit.position.x - screenWidth, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z );
            }
            return false;
        }
        return true;
    }
    
    private void MoveCamera( float x )
    {
        float newXPos = m_MovingCamera.transform.position.x + x;
        if(IsValidMove(newXPos, true))
            m_MovingCamera.transform.Translate(x, 0, 0);
    }

    private void MomentumScroll()
    {
        //use momentum to continue moving the camera using the current known speed
        m_ScrollMomentumAddition.x = m_CurrentSpeed * Time.deltaTime;
        if(m_ScrollingRight)
        {
            float potentialXPos = m_ScrollMomentumAddition.x + m_MovingCamera.transform.position.x;
            if(IsValidMove(potentialXPos, true))
            {
                m_MovingCamera.transform.position += m_ScrollMomentumAddition;
                
                //reduce the speed by the deccleration amount
                m_CurrentSpeed = m_CurrentSpeed - m_Decceleration * Time.deltaTime;
                if(m_CurrentSpeed < 0)
                {
                    m_IsScrolling = false;
                }
            }
            else
            {
                m_IsScrolling = false;
            }
        }
        else
        {
            float potentialXPos = m_ScrollMomentumAddition.x - m_MovingCamera.transform.position.x;
            if(IsValidMove(-potentialXPos, true))
            {
                m_MovingCamera.transform.position -= m_ScrollMomentumAddition;
                
                m_CurrentSpeed = m_CurrentSpeed - m_Decceleration * Time.deltaTime;
                if(m_CurrentSpeed < 0)
                {
                    m_IsScrolling = false;
                }
            }
            else
            {
                m_IsScrolling = false;
            }
        }
    }
    
    /// <summary>
    /// Cancels button touches that may be in progress.
    /// </summary>
    private void CancelButtonTouches()
    {
        //quicker to use this then FindObjectsOfType but may need attention later if more buttons are added elsewhere
        for(int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].CancelButton();
        }
        NotifyObservers(CANCEL_TOUCHES_KEY);
    }

    private Vector3 SnapToNearestValidPoint(Vector3 position)
    {
        float screenWidth = m_MovingCamera.aspect * m_MovingCamera.orthographicSize;
        //check if camera is in the sub map view range
        if(position.x - screenWidth < m_LeftLimit.position.x)
        {
            //hit the left bounds
            return new Vector3 ( m_LeftLimit.position.x + screenWidth, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z );
        }
        else if(position.x + screenWidth > m_RightLimit.position.x)
        {
            //hit the right bounds
            return new Vector3 ( m_RightLimit.position.x - screenWidth, m_MovingCamera.transform.position.y, m_MovingCamera.transform.position.z );
        }
        return position;
    }

    #endregion
}
