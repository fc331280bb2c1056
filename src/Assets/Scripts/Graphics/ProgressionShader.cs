/*
 * Gives renderers under a base transform their own material copies, using a desaturating
 * color-ramp shader and the ramp texture for a state index. Initialize finds transforms by the
 * configured names, clones each distinct shared material once, reassigns it, and then sets the
 * shader and ramp on every copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ApplyProgressionShader : MonoBehaviour {
  #region constants
  private const string COLOR_BALANCE_SHADER = "TelraTia/Color Ramp Desaturated Simple";
  #endregion

  #region members
  [SerializeField]
  protected Transform m_BaseTransform = null;

  [SerializeField]
  protected List<string> m_TransformNames = new List<string>();

  [SerializeField]
  protected List<Texture2D> m_ColorBalanceValues = new List<Texture2D>();

  private int m_ProgressionState;

  private Dictionary<Material, Material> m_DuplicateMaterials = new Dictionary<Material, Material>();
  #endregion

  #region public functions
  /// <summary>
  /// Unlike ApplyColorRamp, there is no early exit for an unchanged index, so every call repeats
  /// the search and reassignment.
  /// </summary>
  public void Initialize(int stateIndex) {
    m_ProgressionState = stateIndex;

    // An index past the ramp list is stored but leaves all materials untouched.
    if(m_ProgressionState >= m_ColorBalanceValues.Count) {
      return;
    }

    List<Transform> associatedObjects = new List<Transform>();
    foreach(string transformName in m_TransformNames) {
      GenericFunctions.FindAllTransformsContainingName(transformName, m_BaseTransform, ref associatedObjects, false);
    }
    associatedObjects.RemoveAll(transform => transform.GetComponent<Renderer>() == null);

    foreach(Transform subject in associatedObjects) {
      Renderer material = subject.GetComponentInChildren<Renderer>();

      if(!m_DuplicateMaterials.Keys.Contains(material.sharedMaterial)) {
        m_DuplicateMaterials.Add(material.sharedMaterial, Instantiate(material.sharedMaterial));
      }
      material.sharedMaterial = m_DuplicateMaterials[material.sharedMaterial];
    }

    // When the shader is missing, renderers still end up on cloned materials with their old
    // shader.
    Shader shader = Shader.Find(COLOR_BALANCE_SHADER);
    if(shader != null) {
      foreach(Material material in m_DuplicateMaterials.Values) {
        material.shader = shader;
        material.SetTexture("_RampTex", m_ColorBalanceValues[m_ProgressionState]);
      }
    }
  }
  #endregion
}
