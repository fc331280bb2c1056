using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sub map truck.
/// </summary>
public class SubMapTruck : MonoBehaviour
{
  public enum eDirection
  {
    UP,
    DOWN,
    LEFT,
    RIGHT
  }

  public enum eTruckType
  {
    BASE,
    UPGRADED,
    /// <summary>
    /// EVOLVED shares UPGRADED's value, so code cannot tell the two apart.
    /// </summary>
    EVOLVED = UPGRADED
  }

  private const string TRUCK_MOVE_SFX_TAG = "Truck_Move";
  /// <summary>
  /// The truck must travel this many units before its facing is re-evaluated, which filters out
  /// jitter from small tween steps.
  /// </summary>
  private const float DISTANCE_FOR_DIRECTION_CHANGED = 5.0f;
  /// <summary>
  /// Widens the on-screen band by this many units past each side of the camera.
  /// </summary>
  private const float OFFSCREEN_BUFFER = 125;
  /// <summary>
  /// Spacing of the points fed to the tween path.
  /// </summary>
  private const float DISTANCE_BETWEEN_POINTS = 5.0f;
  private const float GOD_RAY_REVEAL_TIME = 0.5f;
  private const float GOD_RAY_DURATION = 2.0f;

  [Header("Movement Animation")]
  [SerializeField] protected AlriLix m_TopTruckSprite;
  [SerializeField] protected AlriLix m_BotTruckSprite;
  [SerializeField] protected Hover m_Hover;

  [Header("Movement Variables")]
  [SerializeField] protected float m_Speed = 200.0f; // the movement speed of the truck in Unity units
  [SerializeField] protected TruckDirectionStringDictionary m_TopDirectionSprites = new TruckDirectionStringDictionary();
  [SerializeField] protected TruckDirectionStringDictionary m_BotDirectionSprites = new TruckDirectionStringDictionary();

  [Header("VFX")]
  [SerializeField] protected ParticleSystem m_ItemInTruckParticles;
  [SerializeField] protected ParticleSystem m_TruckSwapParticles;
  [SerializeField] protected ParticleSystem m_UpgradeParticles;
  [SerializeField] protected GodRays m_GodRays;

  [SerializeField]
  [Header("SFX")]
  protected AudioClip m_RevealSFX;

  private bool m_MoveInReverse = false;
  private eDirection m_CurrentOrientation = eDirection.RIGHT;
  private eDirection m_StopOrientation = eDirection.RIGHT;

  private Vector3 m_LastPosition = Vector3.zero;

  private PulseHint m_Hint;

  private Action m_OnDone;

  public eDirection CurrentOrientation { get { return m_CurrentOrientation; } }
  public eDirection StopOrientation { get { return m_StopOrientation; } }

  public bool MoveInReverse
  {
    get { return m_MoveInReverse; }
    set { m_MoveInReverse = value; }
  }

  private void Awake()
  {
    if (m_GodRays != null)
    {
      m_GodRays.gameObject.SetActive(false);
    }
  }

  private void OnDestroy()
  {
    if (!AudioManager.IsInstanceNull)
    {
      AudioManager.Instance.StopLoopingSFX(TRUCK_MOVE_SFX_TAG);
    }
  }

  /// <summary>
  /// Snaps to the specified position.
  /// </summary>
  /// <param name="position">Position.</param>
  public void SnapToPosition(Vector3 position, eDirection? orientation = null)
  {
    // Stopping the tween also drops its completion callback, so a pending m_OnDone is not invoked.
    iTween.Stop(gameObject);
    transform.localScale = Vector3.one; // This isn't reset by iTween
    m_Hover.IsHovering = false;

    transform.position = new Vector3(position.x, position.y, transform.position.z);;
    // Facing changes are then measured from the snapped point, not from the previous route.
    m_LastPosition = transform.position;

    // This goes through SetOrientation, so the given direction is flipped while MoveInReverse is
    // set.
    if (orientation != null)
      SetOrientation(orientation.Value);
  }

  /// <summary>
  /// Finds start node.
  /// </summary>
  /// <returns>The start node.</returns>
  /// <param name="mapNodes">Map nodes.</param>
  /// <param name="includeRough">If set to <c>true</c> include rough.</param>
  /// <param name="includeLocked">If set to <c>true</c> include locked.</param>
  /// <param name="levelNodesOnly">If set to <c>true</c> level nodes only.</param>
  public MapNode FindStartNode(List<MapNode> mapNodes, bool includeRough = true, bool includeLocked = false, bool levelNodesOnly = false)
  {
    // Despite the names, this keeps the node nearest the truck, and ties keep the earlier node. It
    // returns null when the list is empty or every node is filtered out.
    MapNode leftMostNode = null;
    float leftMostDistance = float.MaxValue;
    foreach (MapNode node in mapNodes)
    {
      if (!includeRough && node.IsRough)
        continue;

      if (node.RevealState == MapNode.eRevealState.LOCKED && !includeLocked)
        continue;

      if (node.LevelType != MapNode.eLevelType.NORMAL && levelNodesOnly)
        continue;

      float distance = Vector3.Distance(transform.position, node.transform.position);
      if (distance < leftMostDistance)
      {
        leftMostDistance = distance;
        leftMostNode = node;
      }
    }

    return leftMostNode;
  }

  /// <summary>
  /// Moves to target.
  /// </summary>
  /// <param name="path">List of the target nodes</param>
  /// <param name="inReverse">If set to <c>true</c> in reverse.</param>
  /// <param name="onDone">Action to perform once reached target</param>
  public void MoveToTarget(List<MapNode> path, bool inReverse = false, Action onDone = null)
  {
    m_MoveInReverse = inReverse;
    m_OnDone = onDone;

    // The caller's list is modified in place. Only leading off-screen nodes are removed.
    path = TrimOffscreenNodes(path);

    // if we're closer to the second node on the list do not include the first
    if (path.Count > 1 && Vector3.Distance(transform.position, path[1].transform.position) < Vector3.Distance(path[0].transform.position, path[1].transform.position))
    {
      // Example: with the truck at x=90 and nodes at 0 and 100, the distance 10 is less than 100,
      // so the first node is dropped.
      path.RemoveAt(0);
    }

    // With an empty path nothing moves, and onDone is stored but never called.
    if (path.Count > 0)
    {
      // A truck outside the band is pulled to the nearer band edge at the first node's height.
      SetInitialPosition(path[0].transform.position);

      // Build an array of positions that includes the destination nodes and all the points in between.
      // Point in the path are from current position to first destination, then from first destination to
      // 2nd destination and so on.
      List<Vector3> positions = new List<Vector3>();
      foreach (MapNode mapNode in path)
      {
        Vector3 directionPosition = new Vector3(mapNode.transform.position.x, mapNode.transform.position.y, transform.position.z);
        directionPosition = directionPosition + mapNode.TruckPositionOffset;

        // The first segment starts at the truck's current position.
        Vector3 previousPoint = positions.Count > 0 ? positions[positions.Count - 1] : transform.position;

        Vector3 directionOfMovement = (directionPosition - previousPoint).normalized;

        // Example: going from x=0 to x=12 adds points at 5 and 10, then 12. A gap of exactly 5
        // adds no midpoint.
        while (Vector3.Distance(directionPosition, previousPoint) > DISTANCE_BETWEEN_POINTS)
        {
          Vector3 midPointPosition = previousPoint + (directionOfMovement * DISTANCE_BETWEEN_POINTS);
          midPointPosition.z = transform.position.z;
          positions.Add(midPointPosition);
          previousPoint = midPointPosition;
        }
        positions.Add(directionPosition);
      }

      // calculate total distance
      float totalDistance = 0;
      // Tween time is derived from this sum, so on-screen speed is constant. For example, 200
      // units at speed 200 takes 1 s, or 2 s in reverse.
      for (int i = 1; i < positions.Count; i++)
      {
        float distance = Vector3.Distance(positions[i - 1], positions[i]);
        totalDistance += distance;
      }

      Move(positions, totalDistance);
    }
  }

  /// <summary>
  /// Determines whether this instance is on screen.
  /// </summary>
  /// <returns><c>true</c> if this instance is on screen; otherwise, <c>false</c>.</returns>
  public bool IsOnScreen()
  {
    return IsPositionOnScreen(transform.position);
  }

  public virtual void SetOrientation(eDirection orientation = eDirection.RIGHT)
  {
    // In reverse the sprite faces away from the direction of travel.
    orientation = m_MoveInReverse ? GetOppositeDirection(orientation) : orientation;

    if (m_TopTruckSprite != null)
    {
      // A direction with no sprite entry hides that half of the truck.
      if (m_TopDirectionSprites.ContainsKey(orientation))
      {
        m_TopTruckSprite.gameObject.SetActive(true);
        m_TopTruckSprite.SwitchSprite(m_TopDirectionSprites[orientation]);
      }
      else
      {
        m_TopTruckSprite.gameObject.SetActive(false);
      }
    }
    if (m_BotTruckSprite != null)
    {
      if (m_BotDirectionSprites.ContainsKey(orientation))
      {
        m_BotTruckSprite.gameObject.SetActive(true);
        m_BotTruckSprite.SwitchSprite(m_BotDirectionSprites[orientation]);
      }
      else
      {
        m_BotTruckSprite.gameObject.SetActive(false);
      }
    }

    if (orientation != eDirection.UP && orientation != eDirection.DOWN)
    {
      // Only horizontal facings are kept, stored unflipped. Example: reversing while moving right
      // shows LEFT but stores RIGHT, and OnMoveComplete flips it back to LEFT.
      m_StopOrientation = m_MoveInReverse ? GetOppositeDirection(orientation) : orientation;
    }
    m_CurrentOrientation = orientation;
  }

  /// <summary>
  /// When we dock character in truck
  /// </summary>
  public void PlayItemInTruckPayoff()
  {
    if (m_ItemInTruckParticles != null)
    {
      m_ItemInTruckParticles.Play();
    }

    iTween.PunchScale(gameObject, new Vector3(0.5f, 0.5f, 0.0f), 1.0f);
  }

  public virtual void EnableVisuals(bool enable)
  {
    if (m_TopTruckSprite != null)
    {
      m_TopTruckSprite.gameObject.SetActive(enable);
    }

    if (m_BotTruckSprite != null)
    {
      m_BotTruckSprite.gameObject.SetActive(enable);
    }
  }

  public void PlayTruckSwapParticle()
  {
    if (m_TruckSwapParticles != null)
    {
      m_TruckSwapParticles.Play();
    }
  }

  public void PlayCharacterInTruckEffect()
  {
    PlayTruckSwapParticle();

    iTween.PunchScale(gameObject, new Vector3(0.5f, 0.5f, 0.0f), 1.0f);
  }

  public System.Collections.IEnumerator PlayUpgradeEffect()
  {
    if (m_GodRays != null)
    {
      // Reveal effect
      AudioManager.Instance.PlaySFX(m_RevealSFX);
      m_GodRays.transform.localScale = Vector3.zero;
      m_GodRays.gameObject.SetActive(true);

      Hashtable scaleHash = new Hashtable();
      scaleHash.Add("scale", Vector3.one);
      scaleHash.Add("time", GOD_RAY_REVEAL_TIME);
      iTween.ScaleTo(m_GodRays.gameObject, scaleHash);

      if (m_UpgradeParticles != null)
        m_UpgradeParticles.Play();

      // The rays grow for 0.5 s and hold for 2.0 s, so shrinking starts 2.5 s in and the effect
      // ends at 3.0 s.
      yield return new WaitForSeconds(GOD_RAY_DURATION + GOD_RAY_REVEAL_TIME);

      // Hide effect
      scaleHash.Clear();
      scaleHash.Add("scale", Vector3.zero);
      scaleHash.Add("time", GOD_RAY_REVEAL_TIME);
      iTween.ScaleTo(m_GodRays.gameObject, scaleHash);

      yield return new WaitForSeconds(GOD_RAY_REVEAL_TIME);

      m_GodRays.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Pulses the node on and off until it is hovered or StopHint is called.
  /// </summary>
  public void PlayHint()
  {
    // The component is added once and then reused.
    if (m_Hint == null)
    {
      m_Hint = gameObject.AddComponent<PulseHint>();
    }

    m_Hint.PlayHint(false, null);
  }

  public void StopHint()
  {
    if (m_Hint != null)
    {
      m_Hint.StopHint();
    }
  }

  /// <summary>
  /// Removes nodes that are on the path but off-screen.
  /// </summary>
  /// <param name="path">Full path</param>
  /// <returns>Nodes on-screen</returns>
  private List<MapNode> TrimOffscreenNodes(List<MapNode> path)
  {
    while (path.Count > 0 && IsPositionOnScreen(path[0].transform.position) == false)
    {
      path.RemoveAt(0);
    }
    return path;
  }

  /// <summary>
  /// Determines whether the specified position is on the screen.
  /// </summary>
  /// <param name="position">The position we are checking against.</param>
  /// <returns><c>true</c> if this instance is on screen; otherwise, <c>false</c>.</returns>
  private bool IsPositionOnScreen(Vector3 position)
  {
    Vector3 camPos = CameraManager.Instance.MainCamera.transform.position;
    // Width is orthographicSize * 2 * aspect. For example, size 540 at 16:9 gives 1920, so the
    // band spans camera x ± (960 + 125). Only x is checked.
    float camWidth = CameraManager.Instance.MainCamera.orthographicSize * 2 * CameraManager.Instance.MainCamera.aspect;

    float leftEdgePos = camPos.x + ((-camWidth / 2.0f) - OFFSCREEN_BUFFER);
    float rightEdgePos = camPos.x + ((camWidth / 2.0f) + OFFSCREEN_BUFFER);

    return (leftEdgePos < position.x && position.x < rightEdgePos);
  }

  /// <summary>
  /// Sets the initial position.
  /// </summary>
  /// <param name="startPosition">Start position.</param>
  private void SetInitialPosition(Vector3 startPosition)
  {
    Vector3 camPos = CameraManager.Instance.MainCamera.transform.position;
    float camWidth = CameraManager.Instance.MainCamera.orthographicSize * 2 * CameraManager.Instance.MainCamera.aspect;

    float leftEdgePos = camPos.x + ((-camWidth / 2.0f) - OFFSCREEN_BUFFER);
    float rightEdgePos = camPos.x + ((camWidth / 2.0f) + OFFSCREEN_BUFFER);

    // Only the x coordinate is clamped, and a truck already inside the band is not moved.
    if (transform.position.x < leftEdgePos)
    {
      startPosition.x = leftEdgePos;
      transform.position = new Vector3(startPosition.x, startPosition.y, transform.position.z);
    }
    else if (rightEdgePos < transform.position.x)
    {
      startPosition.x = rightEdgePos;
      transform.position = new Vector3(startPosition.x, startPosition.y, transform.position.z);
    }
  }

  private void Move(List<Vector3> positions, float totalDistance)
  {
    if (!m_MoveInReverse)
      AudioManager.Instance.PlayLoopingSFX(TRUCK_MOVE_SFX_TAG, "SSCICI_RM_DriveTo_START", "SSCICI_RM_DriveTo_LOOP", "SSCICI_RM_DriveTo_END");
    else
      AudioManager.Instance.PlayLoopingSFX(TRUCK_MOVE_SFX_TAG, "SSCICI_RM_TruckBackup_START", "SSCICI_RM_TruckBackup_LOOP", "SSCICI_RM_TruckBackup_END");

    // Any earlier move is stopped so two MoveTo tweens do not fight over the position.
    iTween.Stop(gameObject);
    transform.localScale = Vector3.one; // This isn't reset by iTween

    // Move speed is reduced when in reverse mode for a more realistic movement effect
    float speedModifier = m_MoveInReverse ? 0.5f : 1.0f;

    Hashtable ht = new Hashtable();
    ht.Add("path", positions.ToArray());
    // Reverse halves the speed, which doubles the time.
    ht.Add("time", totalDistance / (m_Speed * speedModifier));
    ht.Add("easetype", iTween.EaseType.linear);
    // The callbacks are looked up by method name, so renaming OnMoveUpdate or OnMoveComplete stops
    // them from being called.
    ht.Add("onupdate", "OnMoveUpdate");
    ht.Add("onupdatetarget", gameObject);
    ht.Add("oncomplete", "OnMoveComplete");
    ht.Add("oncompletetarget", gameObject);
    iTween.MoveTo(gameObject, ht);

    m_Hover.IsHovering = true;
  }

  private void CheckOrientationChange(Vector3 direction)
  {
    // When the x and y components are equal, the vertical branch wins.
    if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
    {
      SetOrientation(direction.x > 0 ? eDirection.RIGHT : eDirection.LEFT);
    }
    else
    {
      SetOrientation(direction.y > 0 ? eDirection.UP : eDirection.DOWN);
    }
  }

  private void OnMoveUpdate()
  {
    Vector3 direction = transform.position - m_LastPosition;
    // m_LastPosition advances only when the threshold is passed, so small steps add up until they
    // exceed it.
    if (direction.magnitude > DISTANCE_FOR_DIRECTION_CHANGED)
    {
      CheckOrientationChange(direction);
      m_LastPosition = transform.position;
    }
  }

  private void OnMoveComplete()
  {
    AudioManager.Instance.StopLoopingSFX(TRUCK_MOVE_SFX_TAG);

    Vector3 direction = transform.position - m_LastPosition;

    // A horizontal final step can still update m_StopOrientation before it is applied below. Zero
    // movement yields DOWN, which leaves it unchanged.
    CheckOrientationChange(direction);

    m_LastPosition = transform.position;

    m_Hover.IsHovering = false;

    SetOrientation(m_StopOrientation);

    if (m_OnDone != null)
    {
      m_OnDone();
      // The callback fires once per completed move.
      m_OnDone = null;
    }
  }

  private eDirection GetOppositeDirection(eDirection direction)
  {
    switch (direction)
    {
      case eDirection.UP:
        return eDirection.DOWN;
      case eDirection.DOWN:
        return eDirection.UP;
      case eDirection.LEFT:
        return eDirection.RIGHT;
      case eDirection.RIGHT:
        return eDirection.LEFT;
      default:
        // No defined eDirection value reaches this branch.
        return eDirection.RIGHT;
    }
  }
}
