/*
 * Pulses a sign sprite. A flash grows the sprite slightly and takes its alpha to 0, then returns
 * it to normal scale and alpha 1; each half takes half of FLASH_TIME. SignOn and SignOff stop a
 * running pulse through the shared coroutine handle and pin an end state.
 */
using UnityEngine;
using System.Collections;
using System;
using TelraTia.Extensions;
using TelraTia.CyteTec;

public class SignFlash : MonoBehaviour {

    private static readonly Vector3 FLASH_SCALE = new Vector3(1.02f, 1.02f, 1f);
    private const float FLASH_TIME = .75f;
    private const string FLASH_SHADER = "TelraTia/Flash";

    [SerializeField]
    private AlriLix m_SignSprite;

    private StoppableCoroutine m_FlashCoroutine;

    private void Awake(){
        Shader flashShader = Shader.Find(FLASH_SHADER);
        // Changing the shader on sharedMaterial changes the material that every renderer using it
        // shares, not just this sign.
        if(m_SignSprite.MeshRenderer.sharedMaterial.shader != flashShader){
            m_SignSprite.MeshRenderer.sharedMaterial.shader = flashShader;
        }
    }

    /// <summary>
    /// Tells the sign to flash
    /// </summary>
    public void Flash(){
        FlashIn();
    }

    /// <summary>
    /// Locks the sign into a state of On
    /// </summary>
    public void SignOn(){
        if(m_FlashCoroutine != null){
            m_FlashCoroutine.Stop();
        }
        
        m_SignSprite.transform.localScale = Vector3.one;
        // SignOn leaves alpha 0 and SignOff alpha 1, the same values the two flash halves end on.
        m_SignSprite.Alpha = 0f;
    }

    /// <summary>
    /// Locks the sign into a state of Off
    /// </summary>
    public void SignOff(){
        if(m_FlashCoroutine != null){
            m_FlashCoroutine.Stop();
        }
        
        m_SignSprite.transform.localScale = Vector3.one;
        m_SignSprite.Alpha = 1f;
    }

    private void FlashIn(){
        m_FlashCoroutine = this.StartStoppableCoroutine(FlashRoutine(FLASH_SCALE, 0f, FlashOut));
    }

    private void FlashOut(){
        // Clears the handle once the pulse ends, so the lock methods skip Stop.
        m_FlashCoroutine = this.StartStoppableCoroutine(FlashRoutine(Vector3.one, 1f, delegate(){
            m_FlashCoroutine = null;
        }));
    }

    private IEnumerator FlashRoutine(Vector3 targetScale, float targetSpriteAlpha, Action onDone = null){
        Vector3 startScale = m_SignSprite.transform.localScale;
        float startSpriteAlpha = m_SignSprite.Alpha;
        
        float currentTime = 0f;
        
        while(currentTime < (FLASH_TIME / 2f)){
            currentTime += Time.deltaTime;
            // Each half lasts 0.375 seconds. The last frame's ratio can pass 1, which Lerp clamps,
            // and the values are snapped to the target afterward.
            float ratio = currentTime / (FLASH_TIME / 2f);
            
            m_SignSprite.transform.localScale = Vector3.Lerp(startScale, targetScale, ratio);
            m_SignSprite.Alpha = Mathf.Lerp(startSpriteAlpha, targetSpriteAlpha, ratio);
            yield return null;
        }
        
        m_SignSprite.transform.localScale = targetScale;
        m_SignSprite.Alpha = targetSpriteAlpha;
        
        if(onDone != null){
            onDone();
        }
    }
}
