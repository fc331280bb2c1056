/*
 * Base component for the voiceover handlers. It turns a key into a loaded voiceover asset and
 * plays it through the shared VoiceoverManager. Subclasses override Awake to register for events,
 * calling base.Awake first.
 */
using UnityEngine;
using System;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

public abstract class VoiceoverEventHandler : MonoBehaviour
{
    public const string PATH_SINGLE_VOICEOVER = "Voiceovers/{0}";
    public const string PATH_VOICEOVER_COLLECTION = "VoiceoverCollections/{0}";

    protected virtual void Awake() {}

    /// <summary>
    /// Grab a VoiceoverResource OR VoiceoverResourceCollection from the Resources path
    /// </summary>
    protected VoiceoverResource GetVoiceoverResource(string voiceoverKey)
    {
        // The single-voiceover path is tried first: key PAYOFF_PERFECT loads
        // "Voiceovers/PAYOFF_PERFECT". Only when that load returns null is the collection path
        // tried, so a single asset wins when both exist.
        VoiceoverResource resource =  Resources.Load<VoiceoverResource>(string.Format(PATH_SINGLE_VOICEOVER, voiceoverKey));
        if (resource == null)
        {
            resource = GetVoiceoverResourceCollection(voiceoverKey);
        }
        return resource;
    }
    
    /// <summary>
    /// Play the voiceoverResource, with optional callback actions
    /// </summary>
    protected void PlayVO(VoiceoverResource voiceoverResource, Action<VoiceoverResource> onStart = null, Action<VoiceoverResource> onEnd = null)
    {
        // With no resource, both callbacks still fire with null, so a missing asset never stalls a
        // caller waiting on onEnd.
        if (voiceoverResource == null)
        {
            onStart?.Invoke(null);
            onEnd?.Invoke(null);
        }
        else
        {
            SingletonComponent<VoiceoverManager>.Instance.Play(
                resource: voiceoverResource,
                onStart: onStart,
                onEnd: onEnd);
        }
    }

    private VoiceoverResource GetVoiceoverResourceCollection(string voiceoverKey)
    {
        return Resources.Load<VoiceoverResource>(string.Format(PATH_VOICEOVER_COLLECTION, voiceoverKey));
    }

}
