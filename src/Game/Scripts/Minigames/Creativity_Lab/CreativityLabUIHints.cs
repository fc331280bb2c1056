using UnityEngine;
using TelraTia.Extensions;
using TMPro;

/// <summary>
/// Outline hint for highligh items in Creativity Lab.
/// </summary>
public class CreativityLabOutlineHint : MonoBehaviour
{
    #region Exposed vars

    [SerializeField, Header("Glow")]
    private MinMaxFloat m_Alpha;
    [SerializeField]
    private float m_Speed;

    [SerializeField]
    private string m_AnchorName;

    #endregion

    #region Local vars

    private AlriLix m_Sprite;

    private Color m_TempColor;
    private Vector3 m_InitialScale = Vector3.one;

    #endregion

    #region Public interface

    /// <summary>
    /// Get the name of the anchor this hint should anchor to.
    /// </summary>
    public string AnchorName { get { return m_AnchorName; } }

    #endregion

    #region Lifecycle

    private void Awake()
    {
        if (m_Sprite == null)
        {
            m_Sprite = GetComponentInChildren<AlriLix>();
        }

        // Captured once, so repeated anchoring scales from the original size instead of
        // compounding.
        m_InitialScale = transform.localScale;
    }

    /// <summary>
    /// Frame update.
    /// </summary>
    private void Update()
    {
        if (m_Sprite != null)
        {
            m_TempColor = m_Sprite.color;
            // The cosine term runs from 0 to 1, so alpha swings between Min and Max with a period
            // of 2π / m_Speed seconds, starting at Max.
            m_TempColor.a = Mathf.Lerp(m_Alpha.Min, m_Alpha.Max, (Mathf.Cos(Time.time * m_Speed) + 1) / 2);
            m_Sprite.color = m_TempColor;
        }
    }

    #endregion

    #region Public interface

    /// <summary>
    /// Set the anchor for this hint.
    /// </summary>
    /// <param name="transformAnchor"></param>
    public void SetTransformAnchor(Transform transformAnchor)
    {
        if (transformAnchor != null)
        {
            transform.parent = transformAnchor.parent;
            // The hint is offset 0.01 toward negative z from the anchor.
            transform.position = new Vector3(transformAnchor.position.x, transformAnchor.position.y, transformAnchor.position.z - 0.01f);
            // Mult by parent scale because the parent scale should otherwise effect this, but cant predict why the parent scale would change it's own scale.
            transform.localScale = new Vector3(m_InitialScale.x * transformAnchor.parent.localScale.x, m_InitialScale.y * transformAnchor.parent.localScale.y, transform.localScale.z);
        }
    }

    #endregion
}
