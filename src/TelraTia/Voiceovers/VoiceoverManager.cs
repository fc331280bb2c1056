/*
 * Schedules voiceover playback on Unity's DSP audio clock. Play wraps a resource in a
 * ManagedVoiceover and adds it to the pending list, and each unpaused Update advances the active,
 * disabled and pending lists by the DSP-time delta. When a pending entry's delay runs out,
 * ProcessVoiceover ignores it, queues it, starts it or lets it interrupt the current one by
 * priority. Ending a voiceover removes it from every list, fires its end callback, advances
 * sequences, then starts the next queued entry and raises OnQueueEmpty once the queue drains. A
 * per-resource cache makes collection and disabled resources reuse one ManagedVoiceover instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.Voiceovers.VoiceoverResources;

namespace TelraTia.Voiceovers
{
    public class VoiceoverManager : SingletonComponent<VoiceoverManager>
    {
        #region Events
        /// <summary>
        /// Raised only by ProcessVoiceoverQueue, and only once each time the queue goes from
        /// holding items to empty.
        /// </summary>
        event Action m_OnQueueEmpty;
        public event Action OnQueueEmpty
        {
            add { m_OnQueueEmpty += value; }
            remove { m_OnQueueEmpty -= value; }
        }
        #endregion
        /// <summary>
        /// Set in Initialize from the AudioManager narrator source and used by
        /// CreateManagedVoiceover whenever a caller passes no AudioSource.
        /// </summary>
        static AudioSource m_DefaultAudioSource;
        /// <summary>
        /// The voiceover that ProcessVoiceover weighs new entries against for queueing and
        /// interruption; OnVoiceoverEnded clears it when it ends.
        /// </summary>
        ManagedVoiceover m_CurrentVoiceover;
        /// <summary>
        /// Reuses one ManagedVoiceover per resource. Collections are added on creation and disabled
        /// entries in DisableVoiceover. ClearBufferList keeps cached instances alive unless asked
        /// to remove them.
        /// </summary>
        IDictionary<VoiceoverResource, ManagedVoiceover> m_CachedVoiceovers = new Dictionary<VoiceoverResource, ManagedVoiceover>();
        /// <summary>
        /// Scratch list for the update passes: entries to drop are collected here and removed after
        /// the loop, so the list being walked keeps stable indices.
        /// </summary>
        IList<ManagedVoiceover> m_DiscardBuffer = new List<ManagedVoiceover>();
        /// <summary>
        /// Voiceovers that have started and whose playback time is counted each update.
        /// </summary>
        List<ManagedVoiceover> m_ActiveVoiceovers = new List<ManagedVoiceover>();
        /// <summary>
        /// Voiceovers waiting for their start delay to run out.
        /// </summary>
        List<ManagedVoiceover> m_PendingVoiceovers = new List<ManagedVoiceover>();
        /// <summary>
        /// Voiceovers that, while held here, are ignored instead of played if they are processed
        /// again.
        /// </summary>
        List<ManagedVoiceover> m_DisabledVoiceovers = new List<ManagedVoiceover>();
        /// <summary>
        /// Voiceovers waiting until nothing in the active list is playing.
        /// </summary>
        List<ManagedVoiceover> m_QueuedVoiceovers = new List<ManagedVoiceover>();
        bool m_IsEnabled = true;
        bool m_IsPaused = false;
        /// <summary>
        /// True only when the pause came from losing focus or the app pausing, so regaining focus
        /// resumes only a pause the manager made itself, not one made by a caller's Pause.
        /// </summary>
        bool m_IsPausedOnAction = false;
        /// <summary>
        /// Set while InterruptVoiceover stops the current voiceover, so the resulting
        /// OnVoiceoverEnded does not start a queued entry before the interrupting one starts.
        /// </summary>
        bool m_IsInterrupting = false;
        double m_DeltaDspTime;
        double m_DspTime;
        double m_PreviousDspTime;
        /// <summary>
        /// Seconds during which pending delays are frozen after a voiceover ends; copied from the
        /// ending voiceover and counted down in UpdatePendingVoiceovers.
        /// </summary>
        float m_PostPlaybackDelay;
        /// <summary>
        /// Queue length recorded at the last enqueue; a non-zero value marks that OnQueueEmpty is
        /// still owed when the queue empties.
        /// </summary>
        int m_PreviousQueuedVoiceoversCount;
        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set { m_IsEnabled = value; }
        }
        public bool IsPaused
        {
            get { return m_IsPaused; }
        }
        public bool IsPlaying
        {
            // True if any active entry reports playing, not only the current voiceover.
            get { return IsAnyVoiceoverPlaying(m_ActiveVoiceovers);}
        }
        float DeltaTime
        {
            // All timers advance by this DSP-clock delta rather than frame time, so they follow
            // the audio clock.
            get { return (float)m_DeltaDspTime; }
        }
        /// <summary>
        /// Focus loss pauses only if nothing has paused already, and marks the pause as automatic;
        /// regaining focus resumes only that automatic pause.
        /// </summary>
        void OnApplicationFocus(bool isFocused)
        {
            if(isFocused)
            {
                if(m_IsPausedOnAction)
                {
                    Resume();
                    m_IsPausedOnAction = false;
                }
            }
            else if(!m_IsPaused)
            {
                Pause();
                m_IsPausedOnAction = true;
            }
        }
        /// <summary>
        /// Same rule as focus changes: an app pause never overrides or lifts a pause made through
        /// Pause().
        /// </summary>
        void OnApplicationPause(bool isPaused)
        {
            if(isPaused)
            {
                if(!m_IsPaused)
                {
                    Pause();
                    m_IsPausedOnAction = true;
                }
            }
            else if(m_IsPausedOnAction)
            {
                Resume();
                m_IsPausedOnAction = false;
            }
        }
        void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if(loadSceneMode == LoadSceneMode.Single)
            {
                OnSingleSceneLoaded(scene.buildIndex);
            }
        }
        void OnSingleSceneLoaded(int sceneIndex)
        {
            // Drops the cache references without destroying the cached voiceovers.
            m_CachedVoiceovers.Clear();
        }
        void Update()
        {
            // The DSP time is sampled even while paused, so the previous time stays current and
            // the paused interval is not added as one large delta on resume.
            UpdateDspTime();

            if(!m_IsPaused)
            {
                // Active entries are updated first so an ending voiceover frees the current slot
                // and sets the post-playback delay before pending ones are processed in the same
                // frame; expired disabled entries are released before pending ones are checked
                // against them.
                UpdateActiveVoiceovers();
                UpdateDisabledVoiceovers();
                UpdatePendingVoiceovers();
            }
        }
        #region SingletonComponent<> Methods
        protected override void Initialize()
        {
            base.Initialize();
            name = GetType().Name;
            // Requires the AudioManager instance to exist when this singleton initializes.
            m_DefaultAudioSource = AudioManager.Instance.NarratorAudioSource;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Removes matching entries from the pending and queued lists without stopping, destroying
        /// or firing callbacks; an already active voiceover keeps playing.
        /// </summary>
        public void Cancel(VoiceoverResource resource)
        {
            m_PendingVoiceovers = RemoveVoiceoverWithResource(m_PendingVoiceovers, resource);
            m_QueuedVoiceovers = RemoveVoiceoverWithResource(m_QueuedVoiceovers, resource);
        }
        public void CancelDelayed(VoiceoverResource resource)
        {
            m_PendingVoiceovers = RemoveVoiceoverWithResource(m_PendingVoiceovers, resource);
        }
        public void CancelQueued(VoiceoverResource resource)
        {
            m_QueuedVoiceovers = RemoveVoiceoverWithResource(m_QueuedVoiceovers, resource);
        }
        /// <summary>
        /// ClearBufferList destroys uncached entries and leaves cached ones in the cache.
        /// </summary>
        public void ClearDelayed()
        {
            ClearBufferList(m_PendingVoiceovers);
        }
        public void ClearQueued()
        {
            ClearBufferList(m_QueuedVoiceovers);
        }
        /// <summary>
        /// Destroys every cached voiceover and then empties the cache. Entries stay in any other
        /// list that still references them.
        /// </summary>
        public void ClearCached()
        {
            if(m_CachedVoiceovers != null && m_CachedVoiceovers.Keys.Count > 0)
            {
                List<VoiceoverResource> cachedResources = m_CachedVoiceovers.Keys.ToList();
                for(int i = 0, iLen = cachedResources.Count; i < iLen; ++i)
                {
                    VoiceoverResource resource = cachedResources[i];
                    if(resource != null)
                    {
                        ManagedVoiceover voiceover = m_CachedVoiceovers[resource];
                        if(voiceover != null)
                        {
                            voiceover.Destroy();
                        }
                    }
                }
                cachedResources.Clear();
                m_CachedVoiceovers.Clear();
            }
        }
        /// <summary>
        /// Update skips every timer while paused, so pending delays, disabled holds and playback
        /// times all freeze; only active entries are told to pause their audio.
        /// </summary>
        public void Pause()
        {
            m_IsPaused = true;
            PauseVoiceovers(m_ActiveVoiceovers);
        }
        /// <summary>
        /// Nothing starts here; the entry goes to the pending list and is processed once its delay
        /// elapses in a later Update. Non-collection resources get a new instance on each call, so
        /// the same resource can be pending several times. A cached collection returns the same
        /// instance, which the Contains check keeps from being added twice.
        /// </summary>
        public void Play(VoiceoverResource resource,
                         Action<VoiceoverResource> onStart = null,
                         Action<VoiceoverResource> onEnd = null,
                         Action<VoiceoverResource> onPause = null,
                         Action<VoiceoverResource> onResume = null,
                         Action<VoiceoverResource> onInterrupt = null,
                         Action<VoiceoverResource> onIgnore = null,
                         AudioSource audioSource = null)
        {
            ManagedVoiceover voiceover = CreateManagedVoiceover(resource, onStart, onEnd, onPause, onResume, onInterrupt, onIgnore, audioSource);
            if(voiceover != null && !m_PendingVoiceovers.Contains(voiceover))
            {
                m_PendingVoiceovers.Add(voiceover);
            }
        }
        public void Resume()
        {
            m_IsPaused = false;
            ResumeVoiceovers(m_ActiveVoiceovers);
        }
        /// <summary>
        /// Stops and empties the active, pending and queued lists, then ends the current voiceover
        /// through StopVoiceover, which fires its end callback but does not advance a sequence.
        /// </summary>
        public void Stop()
        {
            StopAudioSources(m_ActiveVoiceovers);
            ClearBufferList(m_ActiveVoiceovers);
            StopAudioSources(m_PendingVoiceovers);
            ClearDelayed();
            StopAudioSources(m_QueuedVoiceovers);
            ClearQueued();

            StopVoiceover(m_CurrentVoiceover);
        }
        public void StopCurrent()
        {
            StopVoiceover(m_CurrentVoiceover);
        }
        /// <summary>
        /// Stops matching active entries and removes the resource from the active, pending and
        /// queued lists without running OnVoiceoverEnded, so no end callbacks fire.
        /// </summary>
        public void Stop(VoiceoverResource resource)
        {
            if(resource == null)
            {
                Debug.LogWarning("Passed null resource into Stop()");
                return;
            }
            StopAudioSources(m_ActiveVoiceovers, resource);
            m_ActiveVoiceovers = RemoveVoiceoverWithResource(m_ActiveVoiceovers, resource);

            m_PendingVoiceovers = RemoveVoiceoverWithResource(m_PendingVoiceovers, resource);

            m_QueuedVoiceovers = RemoveVoiceoverWithResource(m_QueuedVoiceovers, resource);
        }
        #endregion

        #region Custom Callbacks
        /// <summary>
        /// Looks up the voiceover by clip name in the active, pending and queued lists. If nothing
        /// matches, onEnd runs immediately with null, so a caller waiting for completion is not
        /// left waiting.
        /// </summary>
        public void AddCallback(string clipName,
                                Action<VoiceoverResource> onStart = null,
                                Action<VoiceoverResource> onEnd = null,
                                Action<VoiceoverResource> onPause = null,
                                Action<VoiceoverResource> onResume = null,
                                Action<VoiceoverResource> onInterrupt = null)
        {
            ManagedVoiceover voiceover = FindVoiceoverFromAnyCollection(clipName);
            if(voiceover == null)
            {
                Debug.LogWarning("The VO: " + clipName + " is not currently playing, pending, or queued. VO OnEnd fired immediately.");
                if(onEnd != null)
                {
                    onEnd(null);
                }
                return;
            }

            // Appends to whatever callbacks Play assigned; combining a null delegate leaves the
            // existing ones unchanged.
            voiceover.OnStart += onStart;
            voiceover.OnEnd += onEnd;
            voiceover.OnPause += onPause;
            voiceover.OnResume += onResume;
            voiceover.OnInterrupt += onInterrupt;
        }
        public void RemoveCallback(string clipName,
                                    Action<VoiceoverResource> onStart = null,
                                    Action<VoiceoverResource> onEnd = null,
                                    Action<VoiceoverResource> onPause = null,
                                    Action<VoiceoverResource> onResume = null,
                                    Action<VoiceoverResource> onInterrupt = null)
        {
            ManagedVoiceover voiceover = FindVoiceoverFromAnyCollection(clipName);
            if(voiceover != null)
            {
                voiceover.OnStart -= onStart;
                voiceover.OnEnd -= onEnd;
                voiceover.OnPause -= onPause;
                voiceover.OnResume -= onResume;
                voiceover.OnInterrupt -= onInterrupt;
            }
        }
        #endregion
        /// <summary>
        /// Stops and destroys the current voiceover, then every entry in all five lists, cached or
        /// not, and finally the cache itself.
        /// </summary>
        public void UnloadAllVoiceovers(bool unloadUnusedAssets = false)
        {
            if(m_CurrentVoiceover != null)
            {
                m_CurrentVoiceover.Stop();
                m_CurrentVoiceover.Destroy();
                m_CurrentVoiceover = null;
            }
            ClearBufferList(m_DiscardBuffer, true);
            ClearBufferList(m_ActiveVoiceovers, true);
            ClearBufferList(m_PendingVoiceovers, true);
            ClearBufferList(m_DisabledVoiceovers, true);
            ClearBufferList(m_QueuedVoiceovers, true);
            ClearCached();
            if(unloadUnusedAssets)
                Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Returns the first match, checking active, then pending, then queued; the disabled list
        /// is not searched. Each entry's Resource and AudioClip are dereferenced, so all entries
        /// must have both.
        /// </summary>
        ManagedVoiceover FindVoiceoverFromAnyCollection(string clipName)
        {
            for(int i = 0, iLen = m_ActiveVoiceovers.Count; i < iLen; ++i)
            {
                if(m_ActiveVoiceovers[i].Resource.AudioClip.name == clipName)
                {
                    return m_ActiveVoiceovers[i];
                }
            }
            for(int i = 0, iLen = m_PendingVoiceovers.Count; i < iLen; ++i)
            {
                if(m_PendingVoiceovers[i].Resource.AudioClip.name == clipName)
                {
                    return m_PendingVoiceovers[i];
                }
            }
            for(int i = 0, iLen = m_QueuedVoiceovers.Count; i < iLen; ++i)
            {
                if(m_QueuedVoiceovers[i].Resource.AudioClip.name == clipName)
                {
                    return m_QueuedVoiceovers[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Walks the buffer backward, removing each entry from the target list and, when requested,
        /// its resource from the cache. Callers clear the buffer themselves afterward.
        /// </summary>
        void ApplyDiscardBuffer(IList<ManagedVoiceover> discardBuffer, IList<ManagedVoiceover> discardTarget, bool shouldRemoveFromCache = false)
        {
            for(int i = discardBuffer.Count - 1; i >= 0; --i)
            {
                ManagedVoiceover voiceover = discardBuffer[i];
                if(voiceover != null)
                {
                    if(discardTarget != null && discardTarget.Contains(voiceover))
                    {
                        discardTarget.Remove(voiceover);
                    }
                    if(shouldRemoveFromCache)
                    {
                        VoiceoverResource resource = voiceover.Resource;
                        if(m_CachedVoiceovers.ContainsKey(resource))
                        {
                            m_CachedVoiceovers.Remove(resource);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Entries whose resource is still cached survive, so the reusable instance stays
        /// available; with removeFromCache they are uncached and destroyed. Uncached entries are
        /// always destroyed. The list is emptied either way.
        /// </summary>
        void ClearBufferList(IList<ManagedVoiceover> voiceovers, bool removeFromCache = false)
        {
            for(int i = 0; i < voiceovers.Count; ++i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover != null)
                {
                    VoiceoverResource resource = voiceover.Resource;
                    if(m_CachedVoiceovers.ContainsKey(resource))
                    {
                        if(removeFromCache)
                        {
                            m_CachedVoiceovers.Remove(resource);

                            voiceover.Destroy();
                        }
                    }
                    else
                    {
                        voiceover.Destroy();
                    }
                }
            }
            voiceovers.Clear();
        }
        /// <summary>
        /// The resource is reset on every call. Collections reuse their cached instance, and the
        /// callbacks below are assigned rather than added, so a new Play on a cached collection
        /// replaces the callbacks set by an earlier Play or AddCallback.
        /// </summary>
        ManagedVoiceover CreateManagedVoiceover(VoiceoverResource resource,
                                                    Action<VoiceoverResource> onStart = null,
                                                    Action<VoiceoverResource> onEnd = null,
                                                    Action<VoiceoverResource> onPause = null,
                                                    Action<VoiceoverResource> onResume = null,
                                                    Action<VoiceoverResource> onInterrupt = null,
                                                    Action<VoiceoverResource> onIgnore = null,
                                                    AudioSource audioSource = null)
        {
            if(resource == null)
            {
                return null;
            }
            resource.Reset();

            ManagedVoiceover voiceover = null;
            if(resource is VoiceoverResourceCollection && m_CachedVoiceovers.ContainsKey(resource))
            {
                voiceover = m_CachedVoiceovers[resource];
            }
            else
            {
                voiceover = new ManagedVoiceover(resource);
            }
            if(resource is VoiceoverResourceCollection && !m_CachedVoiceovers.ContainsKey(resource))
            {
                m_CachedVoiceovers[resource] = voiceover;
            }

            voiceover.AudioSource = audioSource ?? m_DefaultAudioSource;
            voiceover.OnEnd = onEnd;
            voiceover.OnPause = onPause;
            voiceover.OnResume = onResume;
            voiceover.OnInterrupt = onInterrupt;
            voiceover.OnStart = onStart;
            voiceover.OnIgnore = onIgnore;

            return voiceover;
        }
        /// <summary>
        /// Puts the voiceover on hold and caches it so ClearBufferList does not destroy it while
        /// held. For a RandomVoiceover in INDIVIDUAL mode, a separate voiceover for the currently
        /// chosen item is held instead, so only that pick is suppressed; other modes hold the whole
        /// resource.
        /// </summary>
        void DisableVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover == null)
            {
                return;
            }
            ManagedVoiceover parentVoiceover = voiceover;

            if(voiceover.Resource is RandomVoiceover)
            {
                RandomVoiceover randomVO = voiceover.Resource as RandomVoiceover;
                if(randomVO.DisableMode == RandomVoiceover.eDisableMode.INDIVIDUAL)
                {
                    parentVoiceover = CreateManagedVoiceover(randomVO.Current);
                }
            }
            if(!m_DisabledVoiceovers.Contains(parentVoiceover))
            {
                m_DisabledVoiceovers.Add(parentVoiceover);
            }

            VoiceoverResource resource = parentVoiceover.Resource;
            if(!m_CachedVoiceovers.ContainsKey(resource))
            {
                m_CachedVoiceovers[resource] = parentVoiceover;
            }
        }
        /// <summary>
        /// An ignored voiceover still fires started and ended after ignored, so callers waiting for
        /// an end callback are released. Ending then moves on to sequences and the queue. Starting
        /// can also put it on hold if it has a disable duration.
        /// </summary>
        void IgnoreVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover != null)
            {
                OnVoiceoverIgnored(voiceover);
                OnVoiceoverStarted(voiceover);
                OnVoiceoverEnded(voiceover);
            }
        }
        /// <summary>
        /// Fires the interrupt callback on the current voiceover, then stops it, which also fires
        /// its end callback. The flag keeps that end from starting a queued entry before the new
        /// voiceover becomes current.
        /// </summary>
        void InterruptVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover == null)
            {
                return;
            }
            OnVoiceoverInterrupted(m_CurrentVoiceover);
            m_IsInterrupting = true;
            StopVoiceover(m_CurrentVoiceover);
            m_IsInterrupting = false;

            m_CurrentVoiceover = voiceover;
            StartVoiceover(m_CurrentVoiceover);
        }
        bool IsAnyVoiceoverPlaying(List<ManagedVoiceover> voiceovers)
        {
            for(int i = 0, iLen = voiceovers.Count; i < iLen; ++i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover != null && voiceover.IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The post-playback delay is taken from the ending voiceover even when it was stopped. The
        /// voiceover leaves every list except disabled, and only uncached instances are reset. The
        /// end callback is read first and called after the lists and current slot are updated.
        /// </summary>
        void OnVoiceoverEnded(ManagedVoiceover voiceover, bool isStopRequested = false)
        {
            if(voiceover == null)
            {
                return;
            }
            m_PostPlaybackDelay = voiceover.PostPlaybackDelayDuration;

            if(m_ActiveVoiceovers.Contains(voiceover))
            {
                m_ActiveVoiceovers.Remove(voiceover);
            }
            if(m_PendingVoiceovers.Contains(voiceover))
            {
                m_PendingVoiceovers.Remove(voiceover);
            }
            if(m_QueuedVoiceovers.Contains(voiceover))
            {
                m_QueuedVoiceovers.Remove(voiceover);
            }

            Action<VoiceoverResource> endCallback = voiceover.OnEnd;
            VoiceoverResource resource = voiceover.Resource;
            if(!m_CachedVoiceovers.ContainsKey(resource))
            {
                voiceover.Reset();
            }
            if(voiceover == m_CurrentVoiceover)
            {
                m_CurrentVoiceover = null;
            }
            if(endCallback != null)
            {
                endCallback(resource);
            }

            // A sequence that is not on its last item, and was not stopped, moves to the next item
            // and reprocesses the same instance, returning before the queue is touched. On its
            // last item it leaves the cache and resets. If the next item is null, it also resets
            // and the queue is processed.
            if(resource is VoiceoverSequence)
            {
                VoiceoverSequence sequence = resource as VoiceoverSequence;
                if(sequence.IsCurrentLast)
                {
                    if(m_CachedVoiceovers.ContainsKey(resource))
                    {
                        m_CachedVoiceovers.Remove(resource);
                    }
                }
                else if(!isStopRequested)
                {
                    sequence.Current = sequence.Next;
                    if(sequence.Current != null)
                    {
                        ProcessVoiceover(voiceover);
                        return;
                    }
                }
                sequence.Reset();
            }

            ProcessVoiceoverQueue();
        }
        void OnVoiceoverInterrupted(ManagedVoiceover voiceover)
        {
            if(voiceover != null)
            {
                voiceover.OnInterrupted();
            }
        }
        /// <summary>
        /// A voiceover with a positive DisableDuration is put on hold as soon as it starts.
        /// </summary>
        void OnVoiceoverStarted(ManagedVoiceover voiceover)
        {
            if (voiceover != null)
            {
                voiceover.OnStarted();
            }
            if(voiceover.DisableDuration > 0)
            {
                DisableVoiceover(voiceover);
            }
        }
        void OnVoiceoverIgnored(ManagedVoiceover voiceover)
        {
            if(voiceover != null)
            {
                voiceover.OnIgnored();
            }
        }
        void PauseVoiceovers(List<ManagedVoiceover> voiceovers, VoiceoverResource resource = null)
        {
            for(int i = 0; i < voiceovers.Count; ++i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover != null && voiceover.AudioSource != null)
                {
                    if(resource == null || voiceover.Resource == resource)
                    {
                        voiceover.Pause();
                    }
                }
            }
        }
        /// <summary>
        /// Checks run in order: held voiceovers are ignored, queueable ones wait behind a playing
        /// current, and anything starts if nothing is playing. Otherwise priority decides. Example:
        /// with priority 2 playing, a non-queueable non-forced priority 3 interrupts, and priority
        /// 2 is ignored. A queueable entry is queued whatever its priority.
        /// </summary>
        void ProcessVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover == null || voiceover.Resource == null)
            {
                return;
            }
            if(m_DisabledVoiceovers.Contains(voiceover))
            {
                IgnoreVoiceover(voiceover);
            }
            else if(m_CurrentVoiceover != null && m_CurrentVoiceover.IsPlaying && m_CurrentVoiceover != voiceover && voiceover.Resource.IsQueueable)
            {
                QueueVoiceover(voiceover);
            }
            else if(m_CurrentVoiceover == null || !m_CurrentVoiceover.IsPlaying)
            {
                StartVoiceover(voiceover);
            }
            else
            {
                VoiceoverResource current = m_CurrentVoiceover.Resource;
                VoiceoverResource pending = voiceover.Resource;
                if(pending != null && current != null)
                {
                    bool shouldInterrupt = false;
                    shouldInterrupt |= pending.IsForced;
                    shouldInterrupt |= pending.Priority > current.Priority;
                    // Clearing the flag when both share a resource means a resource never
                    // interrupts itself, even when forced; it is ignored instead.
                    shouldInterrupt &= pending != current;

                    if(shouldInterrupt)
                    {
                        InterruptVoiceover(voiceover);
                    }
                    else
                    {
                        IgnoreVoiceover(voiceover);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing mid-interrupt. An empty queue raises OnQueueEmpty once per drain, because
        /// the recorded count is reset to 0. Otherwise the head of the queue starts only when no
        /// active entry is playing.
        /// </summary>
        void ProcessVoiceoverQueue()
        {
            if(m_IsInterrupting)
            {
                return;
            }
            if(m_QueuedVoiceovers.Count == 0)
            {
                if(m_PreviousQueuedVoiceoversCount > 0)
                {
                    m_PreviousQueuedVoiceoversCount = 0;
                    if(m_OnQueueEmpty != null)
                    {
                        m_OnQueueEmpty();
                    }
                }
                return;
            }
            if(!IsPlaying)
            {
                ManagedVoiceover voiceover = m_QueuedVoiceovers[0];
                m_QueuedVoiceovers.RemoveAt(0);
                StartVoiceover(voiceover);
            }
        }
        void QueueVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover != null)
            {
                m_QueuedVoiceovers.Add(voiceover);
                m_PreviousQueuedVoiceoversCount = m_QueuedVoiceovers.Count;
            }
        }
        /// <summary>
        /// Walks backward so removals do not skip entries; the same list is returned, so the
        /// callers' assignments keep the same reference.
        /// </summary>
        List<ManagedVoiceover> RemoveVoiceoverWithResource(List<ManagedVoiceover> voiceovers, VoiceoverResource resource)
        {
            for(int i = voiceovers.Count - 1; i >= 0; --i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover.Resource == resource)
                {
                    voiceovers.Remove(voiceover);
                }
            }
            return voiceovers;
        }
        void ResumeVoiceovers(List<ManagedVoiceover> voiceovers, VoiceoverResource resource = null)
        {
            for(int i = 0; i < voiceovers.Count; ++i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover != null && voiceover.AudioSource != null)
                {
                    if(resource == null || voiceover.Resource == resource)
                    {
                        voiceover.Resume();
                    }
                }
            }
        }
        /// <summary>
        /// A RandomVoiceover picks its next item before the clip check, so a pick without a clip is
        /// ignored. While the manager is disabled, the voiceover is still made current and active
        /// without playing audio, and UpdateActiveVoiceovers ends it on the next update.
        /// </summary>
        void StartVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover == null)
            {
                return;
            }
            VoiceoverResource resource = voiceover.Resource;
            if(resource is RandomVoiceover)
            {
                RandomVoiceover randomVO = resource as RandomVoiceover;
                randomVO.Current = randomVO.Next;
            }
            if(resource == null || resource.AudioClip == null)
            {
                IgnoreVoiceover(voiceover);
                return;
            }
            m_CurrentVoiceover = voiceover;
            if(!m_ActiveVoiceovers.Contains(voiceover))
            {
                m_ActiveVoiceovers.Add(voiceover);
            }
            voiceover.Reset();
            if(m_IsEnabled)
            {
                voiceover.Play();
            }
            OnVoiceoverStarted(voiceover);
        }
        void StopAudioSources(List<ManagedVoiceover> voiceovers, VoiceoverResource resource = null)
        {
            for(int i = 0; i < voiceovers.Count; ++i)
            {
                ManagedVoiceover voiceover = voiceovers[i];
                if(voiceover != null)
                {
                    if(resource == null || voiceover.Resource == resource)
                    {
                        voiceover.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Passing true tells OnVoiceoverEnded not to advance a sequence to its next item.
        /// </summary>
        void StopVoiceover(ManagedVoiceover voiceover)
        {
            if(voiceover != null)
            {
                voiceover.Stop();
                OnVoiceoverEnded(voiceover, true);
            }
        }
        /// <summary>
        /// End of playback is found by adding up DSP deltas, not by asking the audio source.
        /// Example: with PlaybackDuration 2.5 and about 0.0167 per frame, it ends on the first
        /// frame the total reaches 2.5. While the manager is disabled, every active entry ends on
        /// the next update.
        /// </summary>
        void UpdateActiveVoiceovers()
        {
            for(int i = 0; i < m_ActiveVoiceovers.Count; ++i)
            {
                ManagedVoiceover voiceover = m_ActiveVoiceovers[i];
                voiceover.PlaybackTime += DeltaTime;
                if(!m_IsEnabled || voiceover.PlaybackTime >= voiceover.PlaybackDuration)
                {
                    OnVoiceoverEnded(voiceover);
                }
            }
        }
        void UpdatePendingVoiceovers()
        {
            // While this countdown is above zero, pending delays do not advance; clamping stops it
            // from going below zero.
            m_PostPlaybackDelay = Mathf.Clamp(m_PostPlaybackDelay - DeltaTime, 0f, float.MaxValue);
            if(m_PostPlaybackDelay <= 0f)
            {
                for(int i = 0; i < m_PendingVoiceovers.Count; ++i)
                {
                    ManagedVoiceover voiceover = m_PendingVoiceovers[i];
                    voiceover.DelayTime += DeltaTime;
                    // The extra DeltaTime means an entry fires once its delay is exceeded by at
                    // least the current frame's delta. Example: with DelayDuration 0 and delta
                    // 0.02, DelayTime becomes 0.02 and 0.02 >= 0.02, so it fires on the first
                    // update.
                    if(!m_IsEnabled || voiceover.DelayTime >= voiceover.DelayDuration + DeltaTime)
                    {
                        // The entry is added to the discard buffer before processing and removed
                        // from pending after the loop, so indices stay valid even if processing
                        // changes other lists.
                        m_DiscardBuffer.Add(voiceover);
                        ProcessVoiceover(voiceover);
                    }
                }
            }
            if(m_DiscardBuffer.Count > 0)
            {
                ApplyDiscardBuffer(m_DiscardBuffer, m_PendingVoiceovers);
                m_DiscardBuffer.Clear();
            }
        }
        void UpdateDisabledVoiceovers()
        {
            for(int i = 0, iLen = m_DisabledVoiceovers.Count; i < iLen; ++i)
            {
                ManagedVoiceover voiceover = m_DisabledVoiceovers[i];
                voiceover.DisableTime += DeltaTime;
                // The hold is counted from the start of playback, so it lasts the playback
                // duration plus the disable duration. Example: 3 seconds of playback and
                // DisableDuration 5 release it after about 8 seconds.
                float totalTime = voiceover.PlaybackDuration + voiceover.DisableDuration + DeltaTime;
                if(!m_IsEnabled || voiceover.DisableTime >= totalTime)
                {
                    m_DiscardBuffer.Add(voiceover);
                }
            }
            if(m_DiscardBuffer.Count > 0)
            {
                // Released entries also leave the cache, so ClearBufferList no longer protects
                // them.
                ApplyDiscardBuffer(m_DiscardBuffer, m_DisabledVoiceovers, true);
                m_DiscardBuffer.Clear();
            }
        }
        void UpdateDspTime()
        {
            m_DspTime = AudioSettings.dspTime;
            m_DeltaDspTime = m_DspTime - m_PreviousDspTime;
            m_PreviousDspTime = m_DspTime;
        }
    }
}
