/*
 * Extends the truck with a front-bottom sprite that follows the base visibility toggle and picks a
 * sprite name per facing direction.
 */
using UnityEngine;

public class BlueberrySubMapTruck : SubMapTruck {
  #region members
  [SerializeField, Header("Truck-Front Bottom Sprite")]
  protected AlriLix m_FrontBotTruckSprite = null;

  [SerializeField]
  protected TruckDirectionStringDictionary m_FrontBotDirectionSprites = new TruckDirectionStringDictionary();
  #endregion

  #region SubMapTruck functions
  public override void EnableVisuals(bool enable) {
    base.EnableVisuals(enable);
    if(m_FrontBotTruckSprite != null) {
      m_FrontBotTruckSprite.gameObject.SetActive(enable);
    }
  }

  /// <summary>
  /// A direction with no entry hides this sprite instead of leaving the previous one on screen.
  /// </summary>
  public override void SetOrientation(SubMapTruck.eDirection orientation) {
    base.SetOrientation(orientation);
    if(m_FrontBotTruckSprite != null) {
      if(m_FrontBotDirectionSprites.ContainsKey(orientation)) {
        m_FrontBotTruckSprite.gameObject.SetActive(true);
        m_FrontBotTruckSprite.SwitchSprite(m_FrontBotDirectionSprites[orientation]);
      } else {
        m_FrontBotTruckSprite.gameObject.SetActive(false);
      }
    }
  }
  #endregion
}
