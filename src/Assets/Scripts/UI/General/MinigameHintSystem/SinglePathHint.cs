using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// Handling for hints that have single path of movement. 
/// </summary>
[RequireComponent(typeof(BezierPath))]
public class SinglePathHint : HandHint
{
    public const string PARAM_ISLOCAL = "islocal";
    public const string PARAM_NODES = "nodeList";
    public const string PARAM_APEX = "apex";

    protected BezierPath Bezier
    {
        get
        {
            if (m_Bezier == null)
            {
                m_Bezier = GetComponent<BezierPath>();
            }
            return m_Bezier;
        }
    }

    [SerializeField]
    [HeaderAttribute("Path Variables")]
    private float m_MovementSpeed = 300f;
    [SerializeField]
    private float m_BezierRatio = 0.01f; // step along the path
    [SerializeField]
    private float m_ArcApex = 180f; // in the current 2D space units

    private BezierPath m_Bezier;

    /// <summary>
    /// Start the hint visual animation.
    /// </summary>
    public override void StartHint()
    {
        // Cancels any running tween and timer without firing OnDone, so a restart doesn't report
        // the previous run as finished.
        StopHint(false);
        // Set after StopHint, which clears it.
        m_IsPlaying = true;

        // Adjust for its parents transform so that the bezier is drawn accurately.
        Vector3 scale = transform.lossyScale;
        scale.x = (scale.x < 0f) ? -1 : 1;
        scale.y = (scale.y < 0f) ? -1 : 1;
        scale.z = 1f;
        transform.SetLossyScale(scale);

        // Unlike the base class, position and scale are not reset here. Hint places the hand at
        // the start of the path.
        Hint();
    }

    /// <summary>
    /// Start the hint visual animation using the designated parameters.
    /// </summary>
    /// <param name="parameters">A dictionary of parameters to plug into the current hint.</param>
    public override void StartHint(Dictionary<string, object> parameters)
    {
        // Apply the parameters
        bool isLocalOrigin = false;

        // Must store position in order to offset after scaling path coords down 
        Vector3 initPosition = transform.position;
        // The offset takes the current depth, so assigning it later keeps z unchanged.
        m_CenteredOffset.z = initPosition.z;
        // Set position to zero so that when applying centered position it doesn't cause double offset
        transform.position = Vector3.zero;
        // Apply the list of path nodes to do bezier upon
        if (parameters.ContainsKey(PARAM_NODES) && parameters[PARAM_NODES] is List<Vector3>)
        {
            List<Vector3> nodeList = (List<Vector3>)parameters[PARAM_NODES];
            // Fewer than two nodes cannot form a path, so no hint starts.
            if(nodeList.Count < 2)
            {
                return;
            }

            // Apply the apex parameter
            if (parameters.ContainsKey(PARAM_APEX) && parameters[PARAM_APEX] is float)
            {
                m_ArcApex = (float)parameters[PARAM_APEX];
            }

            // Reduce points first so it can generate points properly
            if (nodeList.Count < Bezier.Points.Count)
            {
                // Drops points until the counts match, but never goes below four.
                while (Bezier.Points.Count > nodeList.Count &&
                    Bezier.Points.Count > 4)
                {
                    Bezier.Reduce();
                }
            }

            // Existing points are overwritten and any extra nodes are appended.
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (i < Bezier.Points.Count)
                {
                    Bezier.Points[i] = nodeList[i];
                }
                else
                {
                    Bezier.Points.Add(nodeList[i]);
                }
            }

            // Two or three nodes are turned into a single four-point curve arched by m_ArcApex.
            if(nodeList.Count < 4) // one curve
            {
                GenericFunctions.GenerateFourPointBezier(Bezier, nodeList, m_ArcApex, Space.Self);
            }
            else
            {
                // Update the length of the bezier curves
                Bezier.UpdateLength();
            }
        }

        // Apply positioning
        if (parameters.ContainsKey(PARAM_ISLOCAL) && parameters[PARAM_ISLOCAL] is bool)
        {
            isLocalOrigin = (bool)parameters[PARAM_ISLOCAL];
        }

        // Defaults to false when the key is absent or not a bool, in which case the centered
        // offset is used.
        if (!isLocalOrigin) // Doesn't need to offset position if using positions local to parent panel
        {
            transform.position = m_CenteredOffset;
        }
        else
        {
            transform.position = initPosition;
        }

        StartHint();
    }

    /// <summary>
    /// The actual hinting that happens after hand hint setup.
    /// </summary>
    protected override void Hint()
    {
        // Precalculate Bezier points - essential to be run before getting points on the path
        Bezier.PreCalculatePoints();

        // Placed at the path's start before being shown, so it doesn't flash at its last position.
        m_HandHint.transform.position = Bezier.GetPointOnPath(0f, Space.World);
        m_HandHint.SetActive(true);

        // Play Press animation
        PlayAnimation(ANIM_NAME_TOUCH_START, OnHintStarted, null, ANIM_NAME_TOUCHING);
    }

    /// <summary>
    /// Callback for when the hint animation has started.
    /// </summary>
    protected override void OnHintStarted()
    {
        // Runs after the hold clip ends. The flow is hold, then move along the path, then release
        // in OnHintDone.
        base.OnHintStarted();

        // Get points on path
        List<Vector3> bezierPoints = new List<Vector3>();
        float pathRatio = 0f;
        // Samples at 0, r, 2r... while below 1, so with 0.01 it takes about 100 points.
        // m_BezierRatio must be above zero or the loop never ends.
        while (pathRatio < 1f)
        {
            bezierPoints.Add(Bezier.GetPointOnPath(pathRatio, Space.World));
            pathRatio += m_BezierRatio;
        }

        Hashtable args = new Hashtable();
        args.Add("path", bezierPoints.ToArray()); // Array of points for path
        args.Add("movetopath", false);
        args.Add("axis", "x");
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("speed", m_MovementSpeed);
        args.Add("orienttopath", false);
        // iTween calls these by method name, so renaming OnHintUpdated or OnHintDone breaks the
        // callbacks.
        args.Add("onupdate", "OnHintUpdated");
        args.Add("onupdatetarget", gameObject);
        args.Add("oncomplete", "OnHintDone");
        args.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_HandHint, args);
    }

    /// <summary>
    /// Callback for when the hint animation is done.
    /// </summary>
    protected override void OnHintDone()
    {
        base.OnHintDone();

        // Play release animation
        PlayAnimation(ANIM_NAME_TOUCH_END, EndHint, null, ANIM_NAME_IDLE);
    }
}
