/*
 * Runs a cart along a Bezier path in a repeating loop. Awake samples the path into points. Each
 * unpaused frame, the cart advances by frame time over track time and its up vector eases toward
 * the current segment's normal. A single timer first fires the fade-out and, after the track
 * resets, the next start.
 */
using TelraTia.Extensions;
using System.Collections.Generic;
using UnityEngine;

public class RollerCoaster : MonoBehaviour {

    private const float BEZIER_RATIO = .01f;

    [SerializeField]
    private BezierPath m_Path;
    [SerializeField]
    private GameObject m_Cart;
    [SerializeField]
    private float m_FadeTime;
    [SerializeField]
    private float m_TimeForTrack;
    [SerializeField]
    private float m_TimeBetweenTracks;

    private List<Vector3> m_Points = new List<Vector3>();

    private Renderer m_CartRenderer;
    private bool m_IsUpdatingPath;
    private Timer m_Timer = new Timer();

    private float m_CurrentRatio;
    private int m_CurrentIndex;
    private Vector3 m_TargetUpVector = Vector3.up;
    private void Awake(){
        Initialize();
        StartTrack();
    }

    void Update(){
        if(PauseManager.Instance.IsPaused){
            return;
        }

        UpdateCartPosition();
        UpdateCartAngle();
        m_Timer.Update();
    }

    //Initalzizes some stuff
    private void Initialize(){
        m_Path.PreCalculatePoints();
        Vector3 point;

        //Calculates all the points along the path in BEZIER_RATIO intervals
        for(float ratio = 0; ratio <= 1; ratio += BEZIER_RATIO){
            point = m_Path.GetPointOnPath( ratio );
            point.z = m_Cart.transform.position.z;
            m_Points.Add( point );
        }

        m_CartRenderer = m_Cart.GetComponentInChildren<Renderer>( true );
    }

    
    //Called every update to caculate where the cart should be and what it's up vector should be
    private void UpdateCartPosition(){
        if( !m_IsUpdatingPath ){
            return;
        }

        if( m_Points.Count > 0 ){
            // The ratio grows by frame time over track time, clamped to 1: a 4 s track at 0.02 s
            // frames gains 0.005 per frame.
            m_CurrentRatio = Mathf.Clamp01( m_CurrentRatio + Time.deltaTime / m_TimeForTrack );
            m_Cart.transform.position = m_Path.GetPointOnPath( m_CurrentRatio );

            // Maps the ratio to a sample index, e.g. 0.5 with 101 points gives 50. The last index
            // uses the previous segment because there is no next point.
            m_CurrentIndex = (int)(m_CurrentRatio * (m_Points.Count - 1));
            if(m_Points.Count > 1){
                if(m_CurrentIndex == 0){
                    m_TargetUpVector = Vector3.Cross(m_Cart.transform.forward, m_Points[1] - m_Points[0]);
                }else if(m_CurrentIndex == m_Points.Count - 1){
                    m_TargetUpVector = Vector3.Cross(m_Cart.transform.forward, m_Points[m_Points.Count - 1] - m_Points[m_Points.Count - 2]);
                }else{
                    m_TargetUpVector = Vector3.Cross(m_Cart.transform.forward, m_Points[m_CurrentIndex + 1] - m_Points[m_CurrentIndex]);
                }
            }
        }
    }

    //Updates the cart up vector
    private void UpdateCartAngle(){
        // Each unpaused frame moves up a quarter of the remaining way to the target.
        m_Cart.transform.up = Vector3.Lerp(m_Cart.transform.up, m_TargetUpVector, 0.25f);
    }

    //Starts the track
    private void StartTrack(){
        if( m_Points.Count > 0 ){
            m_CurrentRatio = 0f;
            m_CurrentIndex = 0;
            m_Cart.transform.position = m_Points[0];

            m_IsUpdatingPath = true;
            OnTrackStarted();
        }
    }
    
    /// <summary>
    /// Without a renderer no timer is set, so the cart stays at the path end and no later track
    /// starts.
    /// </summary>
    private void OnTrackStarted(){
        //Fades in the cart if it has a renderer
        if( m_CartRenderer != null ){
            Color tempColor = m_CartRenderer.material.color;
            tempColor.a = 0f;

            // Cancels any fade still running, so an old fade stops changing the alpha.
            StopAllCoroutines();
            this.StartStoppableCoroutine(GenericFunctions.FadeRenderer( m_CartRenderer, 1, m_FadeTime, 0f ));
            m_Timer.m_OnDone = FadeOutCart;
            // The fade-out starts early by the fade time so it ends with the track, e.g. a 10 s
            // track and 1 s fade fire at 9 s.
            m_Timer.Start( m_TimeForTrack - m_FadeTime );
        }
    }

    //Fades out the cart after a period of time
    private void FadeOutCart(){
        if( m_CartRenderer != null ){
            StopAllCoroutines();
            this.StartStoppableCoroutine(GenericFunctions.FadeRenderer( m_CartRenderer, 0, m_FadeTime, 0f, false, OnTrackEnded));
        }
    }
    
    //Called whenever the track ends, resets the current data
    private void OnTrackEnded(){
        m_IsUpdatingPath = false;
        m_CurrentRatio = 0f;
        m_CurrentIndex = 0;
        if(m_TimeBetweenTracks > 0f){
            // The shared timer now targets StartTrack; OnTrackStarted points it back at
            // FadeOutCart.
            m_Timer.m_OnDone = StartTrack;   
            m_Timer.Start(m_TimeBetweenTracks);
        }else{
            StartTrack();
        }
    }
}
