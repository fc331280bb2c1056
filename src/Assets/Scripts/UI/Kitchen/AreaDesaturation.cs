using UnityEngine;

/// <summary>
/// Group of objects to reveal through the desaturation shader and the
/// area desaturation effect.
/// </summary>
[System.Serializable]
public class AreaDesaturation {
  /// <summary>
  /// This class only holds serialized data; any change between these states happens outside it.
  /// m_State defaults to NORMAL.
  /// </summary>
  public enum eState {
    DESATURATED,
    REVEALING,
    NORMAL
  };

  /// <summary>
  /// Character associated with this group.
  /// </summary>
  [TypeSafeEnum(typeof(eCharacterId))]
  public string m_CharacterId;

  /// <summary>
  /// Gameobject with a renderer with the desaturation shader.
  /// </summary>
  public Renderer m_Renderer;

  /// <summary>
  /// Row index in the color ramp texture.
  /// </summary>
  public int m_RampIndex;

  /// <summary>
  /// Level where this group starts to be revealed.
  /// </summary>
  public int m_LevelReveal = 1;
  
  /// <summary>
  /// State of this group.
  /// </summary>
  public eState m_State = eState.NORMAL;
}
