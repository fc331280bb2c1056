using UnityEngine;

/// <summary>
/// Strips itself at startup. Unity defers Destroy until the end of the frame, so SwitchAtlas can
/// still be called during the frame this component awakens.
/// </summary>
public class AtlasSwitcher : MonoBehaviour {
  #region members
  [SerializeField]
  private AlriLixAtlasData m_SpriteAtlas = null;
  #endregion

  /// <summary>
  /// We don't want to keep this around
  /// </summary>
  private void Awake() {
    Destroy(this);
  }

  /// <summary>
  /// Switch out the atlas of the AlriLixs underneath this gameobject (if they are using this atlas)
  /// </summary>
  public void SwitchAtlas(){
    if(m_SpriteAtlas != null) {
      AlriLix[] sprites = GetComponentsInChildren<AlriLix>(true);
      for(int i = 0; i < sprites.Length; ++i) {
        // Only sprites whose current sprite belongs to this atlas are reassigned. Inactive
        // children are included, and other sprites keep their atlas.
        if(m_SpriteAtlas.Sprites.Contains(sprites[i].CurrentSprite)){
          sprites[i].AtlasData = m_SpriteAtlas;
        }
      }
    }
  }
}
