/*
 * Drives an Animator by setting triggers. On first use it swaps the controller for an
 * AnimatorOverrideController, so clips added at runtime can fill placeholder slots whose names
 * contain "Custom". Play either runs an animation at once or queues it. PlayDefaultAnimation
 * cycles through the idle names, in order or at random, when nothing else is queued. Clips added
 * at runtime get the events OnAnimationClipStart and OnAnimationClipEnd, and those handlers apply
 * the wrap mode, fire one-shot end callbacks and start the next queued animation. Each change of
 * animation, and the end or destruction of one, is passed to NotifyObservers with the gameObject
 * and the animation name. All Animator access goes through InternalAnimator, which runs Initialize
 * the first time.
 */
#region Using Statements
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace TelraTia.CyteTec
{
	[RequireComponent(typeof(Animator))]
	public class PelviMex : Subject
	{
		#region Static Variables
		/// <summary>
		/// Slot 0 formats as "Custom000" and slot 12 as "Custom012".
		/// </summary>
		public static readonly string RUNTIME_CLIP_NAME_FORMAT = "Custom{0:D3}";
		#endregion

		#region Public Properties
		/// <summary>
		/// Runs these whenever there is nothing else to play. Ex. Idle
		/// </summary>
		public AnimationClip[] DefaultAnimations
		{
			get
			{
				return m_DefaultAnimations;
			}

			// The setter rebuilds the cached name list, which is what the idle cycling reads.
			set
			{
				m_DefaultAnimations = value;

				UpdateDefaultAnimationNames();
			}
		}

		/// <summary>
		/// An animation clip that runs whenever you set the gameObject to active
		/// </summary>
		public AnimationClip OnEnabledAnimation
		{
			get
			{
				return m_OnEnabledAnimation;
			}

			set
			{
				m_OnEnabledAnimation = value;
			}
		}

		public bool PlayAutomatically
		{
			get
			{
				return m_PlayAutomatically;
			}

			set
			{
				m_PlayAutomatically = value;
			}
		}

		public WrapMode CurrentWrapMode
		{
			get
			{
				return m_WrapMode;
			}

			set
			{
				m_WrapMode = value;
			}
		}

		public float Speed
		{
			get
			{
				return GetSpeed();
			}

			// Also becomes the speed that ResetParameters restores, whereas SetSpeed changes only
			// the current speed.
			set
			{
				m_InitialSpeed = value;
				SetSpeed(value);
			}
		}

		public string CurrentAnimation
		{
			get
			{
				return m_LastAnimationName;
			}
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// Every Animator access goes through here, so a public method called before OnEnable still
		/// initializes first.
		/// </summary>
		private Animator InternalAnimator
		{
			get
			{
				Initialize();
				return m_Animator;
			}
		}
		#endregion

		#region Member Variables
		#region Inspector Parameters
		[Tooltip("If not random, it will play them in a looping order")]
		[SerializeField]
		private bool m_PlayDefaultAtRandom = false;

		[Tooltip("Runs these whenever there is nothing else to play. Ex. Idle")]
		[SerializeField]
		private AnimationClip[] m_DefaultAnimations;

		[SerializeField]
		private bool m_PlayAutomatically = true;

		[Range(-1.0f, 1.0f)]
		[SerializeField]
		private float m_CrossFadeDuration = 0.1f;

		[Range(-10.0f, 10.0f)]
		[SerializeField]
		private float m_Speed = 1.0f;

		[SerializeField]
		private WrapMode m_WrapMode;

		[SerializeField]
		private AnimationClip m_OnEnabledAnimation;
		#endregion

		/// <summary>
		/// The animator is taken from this object or its children, not always from this object
		/// itself.
		/// </summary>
		private Animator m_Animator;
		private AnimatorOverrideController m_AnimatorOverrideController;

		/// <summary>
		/// Clips added at runtime, keyed by clip name.
		/// </summary>
		private Dictionary<string, AnimationClip> m_RuntimeOverrideAnimationClips = new Dictionary<string, AnimationClip>();
		/// <summary>
		/// Maps a runtime clip name to the slot trigger it occupies, such as "Custom001".
		/// </summary>
		private Dictionary<string, string> m_RuntimeOverrideTriggers = new Dictionary<string, string>();

		private Queue<KeyValuePair<string, Hashtable>> m_AnimationQueue = new Queue<KeyValuePair<string, Hashtable>>();

		/// <summary>
		/// Kept so that a Loop replay and OnAnimationClipStart reuse the speed and options of the
		/// last play.
		/// </summary>
		private Hashtable m_LastAnimationParameters;
		private float m_InitialSpeed = 1.0f;
		private WrapMode m_InitialWrapMode;

		/// <summary>
		/// Holds the trigger name actually set, so for a runtime clip this is the slot name, not
		/// the clip name.
		/// </summary>
		private string m_LastAnimationName;
		private bool m_IsPlaying = false;
		/// <summary>
		/// Index of the next idle name to play when cycling in order.
		/// </summary>
		private int m_DefaultAnimationIndex;

		/// <summary>
		/// One-shot callbacks keyed by the same name as m_LastAnimationName; each is removed when
		/// it runs at clip end.
		/// </summary>
		private Dictionary<string, System.Action<string>> m_OnClipEnded = new Dictionary<string, System.Action<string>>();

		private string[] m_DefaultAnimationNames;
		private bool m_IsInitialized = false;
		#endregion

		#region Structs and Enums
		public enum eAnimationParameters
		{
			CROSSFADE,
			CROSSFADE_DURATION,
			QUEUE,
			SPEED,
			WRAP_MODE,
			CLEAR_QUEUE,
			CLIP_ENDED_CALLBACK,
			LAST_ANIMATION_NAME
		}
		#endregion

		#region Consts
		public const string ON_PLAY_ANIMATION = "ON_PLAY_ANIMATION";
		public const string ON_ANIMATION_ENDED = "ON_ANIMATION_ENDED";
		public const string ON_ANIMATION_DESTROYED = "ON_ANIMATION_DESTROYED";

		private const string RUNTIME_CLIP_NAME_PREFIX = "Custom";

		public const string IDLE_STATE_ID = "__Idle__";
		public const string SPEED_PARAMETER_ID = "__Speed__";
		public const string ON_ANIMATION_END_CALLBACK_NAME = "OnAnimationClipEnd";
		public const string ON_ANIMATION_START_CALLBACK_NAME = "OnAnimationClipStart";
		#endregion

		#region Unity Methods
		/// <summary>
		/// An on-enable clip takes priority, and the idle animation starts only when there is none.
		/// </summary>
		void OnEnable()
		{
			if (m_OnEnabledAnimation != null)
			{
				PlayOnEnableAnimation();
			}
			else
			{
				if (m_PlayAutomatically)
				{
					PlayDefaultAnimation();
				}
			}
		}

		void OnDisable()
		{
			// Observers hear that the current animation ended before Stop rebinds the Animator.
			if (!string.IsNullOrEmpty(m_LastAnimationName))
			{
				NotifyObservers(new sNotification(ON_ANIMATION_ENDED, new object[] {gameObject, m_LastAnimationName }));
			}

			Stop();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_AnimatorOverrideController)
			{
				// The override controller was created with new in Initialize, so it is destroyed
				// together with this component.
				Destroy(m_AnimatorOverrideController);
			}

			if (!string.IsNullOrEmpty(m_LastAnimationName))
			{
				NotifyObservers(new sNotification(ON_ANIMATION_DESTROYED, new object[] { gameObject, m_LastAnimationName }));
			}
		}
		#endregion

		#region Public Methods
		public void AddAnimationClip(AnimationClip animationClip)
		{
			if (animationClip == null)
			{
				return;
			}

			// The capacity equals the number of placeholder clips in the controller, so a
			// controller with no "Custom" clips accepts none.
			int maxClipCount = GetMaxRuntimeAnimationClipCount();

			if (m_RuntimeOverrideAnimationClips.Keys.Count >= maxClipCount)
			{
				Debug.LogWarningFormat(gameObject, "All runtime AnimationClip slots are full (>= {0}). " +
													"Please remove some unused runtime AnimationClips (or reimport with a larger " +
													"\"Custom Animation Count\" value).", maxClipCount);
				return;
			}


			// Takes the lowest free slot. With Custom000 and Custom002 in use, the loop stops at 1
			// and gives "Custom001".
			int slotIndex = 0;
			while (m_RuntimeOverrideTriggers.ContainsValue(string.Format(RUNTIME_CLIP_NAME_FORMAT, slotIndex)))
			{
				slotIndex++;
			}

			string triggerName = string.Format(RUNTIME_CLIP_NAME_FORMAT, slotIndex);

			// Add throws if a clip with the same name was already added.
			m_RuntimeOverrideAnimationClips.Add(animationClip.name, animationClip);
			m_RuntimeOverrideTriggers.Add(animationClip.name, triggerName);

			// Without these events the clip would never reach OnAnimationClipStart or
			// OnAnimationClipEnd, and the queue would stop advancing after it.
			AddEventsToAnimationClip(animationClip);

			// The override controller exists here, because reading InternalAnimator in
			// GetMaxRuntimeAnimationClipCount already ran Initialize.
			m_AnimatorOverrideController[triggerName] = animationClip;
			// Rebind lets the Animator pick up the changed override.
			InternalAnimator.Rebind();
		}

		public void RemoveAnimationClip(string animationClipName)
		{
			if (string.IsNullOrEmpty(animationClipName))
			{
				return;
			}

			// The name must have been added through AddAnimationClip; the dictionary indexer
			// throws for any other name.
			string triggerName = m_RuntimeOverrideTriggers[animationClipName];

			m_RuntimeOverrideAnimationClips.Remove(animationClipName);
			m_RuntimeOverrideTriggers.Remove(animationClipName);

			m_AnimatorOverrideController[triggerName] = null;
			InternalAnimator.Rebind();
		}

		public bool HasAnimation(string animationName)
		{
			return GetAnimationClip(animationName) != null;
		}

		public bool HasAnimationClip(AnimationClip animationClip)
		{
			if (animationClip != null)
			{
				return GetAnimationClip(animationClip.name) != null;
			}

			return false;
		}

		public void PlayAnimationClip(AnimationClip animationClip, Hashtable parameters = null, bool autoAddMissingClips = true)
		{
			if (animationClip == null)
			{
				return;
			}

			// Without auto-add, a clip the controller does not know is ignored silently.
			if (!HasAnimationClip(animationClip) && autoAddMissingClips)
			{
				AddAnimationClip(animationClip);
			}

			if (HasAnimationClip(animationClip))
			{
				PlayAnimation(animationClip.name, parameters);
			}
		}

		public AnimationClip GetAnimationClip(string animationClipName, bool inChildren = false)
		{
			RuntimeAnimatorController runtimeAnimatorController = InternalAnimator.runtimeAnimatorController;

			if (runtimeAnimatorController == null)
			{
				Debug.LogError("RuntimeAnimatorController is null.", gameObject);
				return null;
			}

			// Runtime clips are checked first, then the controller's own clips, then, if asked,
			// the clips of other PelviMex components below the animator.
			if (m_RuntimeOverrideAnimationClips != null &&
				m_RuntimeOverrideAnimationClips.Count > 0 &&
				m_RuntimeOverrideAnimationClips.ContainsKey(animationClipName))
			{
				AnimationClip overrideAnimationClip = m_RuntimeOverrideAnimationClips[animationClipName];
				return overrideAnimationClip;
			}

			foreach (AnimationClip animationClip in runtimeAnimatorController.animationClips)
			{
				if (animationClip != null && animationClip.name == animationClipName)
				{
					return animationClip;
				}
			}

			if (inChildren)
			{
				PelviMex[] childPelviMexs = InternalAnimator.GetComponentsInChildren<PelviMex>();

				foreach (PelviMex pelviMex in childPelviMexs)
				{
					if (pelviMex != this)
					{
						// The child is searched with inChildren false, so the search goes only one
						// PelviMex level down.
						AnimationClip childPelviMexClip = pelviMex.GetAnimationClip(animationClipName);

						if (childPelviMexClip != null)
						{
							return childPelviMexClip;
						}
					}
				}
			}

			return null;
		}

		public AnimationClip[] GetAnimationClips()
		{
			RuntimeAnimatorController runtimeAnimatorController = null;
			runtimeAnimatorController = InternalAnimator.runtimeAnimatorController;

			if (runtimeAnimatorController == null)
			{
				Debug.LogError("RuntimeAnimatorController is null.", gameObject);
				return null;
			}

			AnimationClip[] animationClips = runtimeAnimatorController.animationClips;

			// An empty clip array is reported as null, the same as a missing controller.
			if (animationClips.Length > 0)
			{
				return animationClips;
			}

			return null;
		}

		public bool IsPlaying()
		{
			return m_IsPlaying;
		}

		public bool IsPlaying(string animationName)
		{
			for (int i = 0; i < InternalAnimator.layerCount; i++)
			{
				// True if any layer's current state has that name.
				if (InternalAnimator.GetCurrentAnimatorStateInfo(i).IsName(animationName))
				{
					return true;
				}
			}

			return false;
		}

		public void Play(string animationName, Hashtable parameters = null)
		{
			if (string.IsNullOrEmpty(animationName))
			{
				return;
			}

			// Queued path: the animation waits its turn unless nothing is playing, or unless an
			// automatic idle is running, in which case the idle is cut short.
			if (parameters != null &&
				parameters.ContainsKey(eAnimationParameters.QUEUE) &&
				(bool)parameters[eAnimationParameters.QUEUE])
			{
				QueueAnimation(animationName, parameters);

				bool requiresImmediatePlay = false;
				requiresImmediatePlay |= !IsPlaying();
				requiresImmediatePlay |= m_PlayAutomatically && IsPlayingDefaultAnimation();

				if (requiresImmediatePlay)
				{
					PlayNextAnimation();
				}
			}
			else
			{
				bool clearQueue = true;

				// Clearing the name makes PlayAnimation treat the next play as a change. Replaying
				// "Attack" during "Attack" then still notifies ended and played.
				string lastAnimationName = m_LastAnimationName;
				m_LastAnimationName = string.Empty;

				if (parameters != null && parameters.ContainsKey(eAnimationParameters.CLEAR_QUEUE))
				{
					clearQueue = (bool)parameters[eAnimationParameters.CLEAR_QUEUE];
				}

				if (clearQueue)
				{
					m_AnimationQueue.Clear();
				}

				// The previous animation's end callback runs here because it is being cut off. It
				// stays in m_OnClipEnded rather than being removed.
				if (IsPlaying() && m_OnClipEnded.ContainsKey(lastAnimationName) && m_OnClipEnded[lastAnimationName] != null)
				{
					m_OnClipEnded[lastAnimationName](lastAnimationName);
				}

				// The caller's table, or a new one, gets LAST_ANIMATION_NAME written in, so the
				// table passed in is modified.
				if (parameters == null)
				{
					parameters = new Hashtable();
				}

				if (parameters.ContainsKey(eAnimationParameters.LAST_ANIMATION_NAME))
				{
					parameters[eAnimationParameters.LAST_ANIMATION_NAME] = lastAnimationName;
				}
				else
				{
					parameters.Add(eAnimationParameters.LAST_ANIMATION_NAME, lastAnimationName);
				}

				PlayAnimation(animationName, parameters);
			}
		}

		public void SetIdleAnimations(AnimationClip[] animations, Hashtable parameters = null)
		{
			m_DefaultAnimations = animations;
			UpdateDefaultAnimationNames();
		}

		/// <summary>
		/// Names are used as given and m_DefaultAnimations is left as it was.
		/// </summary>
		public void SetIdleAnimations(string[] animations, Hashtable parameters = null)
		{
			m_DefaultAnimationNames = animations;
		}

		public void Stop(Hashtable parameters = null)
		{
			// Before initialization there is no Animator state to reset.
			if (!m_IsInitialized)
			{
				return;
			}

			m_IsPlaying = false;

			bool clearQueue = true;

			if (parameters != null && parameters.ContainsKey(eAnimationParameters.CLEAR_QUEUE))
			{
				clearQueue = (bool)parameters[eAnimationParameters.CLEAR_QUEUE];
			}

			// When the queue is kept, pending end callbacks are kept too.
			if (clearQueue)
			{
				m_AnimationQueue.Clear();
				m_OnClipEnded.Clear();
			}

			if (InternalAnimator != null)
			{
				// Rebind returns the Animator to its default state, which stops the current
				// animation.
				InternalAnimator.Rebind();
			}

			m_IsPlaying = false;
		}

		public float GetAnimationClipLength(string animationName)
		{
			// Only the controller's clip list is searched, and 0 is returned when no clip matches.
			AnimationClip[] clips = InternalAnimator.runtimeAnimatorController.animationClips;

			for (int i = 0; i < clips.Length; i++)
			{
				if (clips[i].name.Equals(animationName))
				{
					return clips[i].length;
				}
			}

			return 0.0f;
		}

		public void PlayDefaultAnimation()
		{
			if (!m_IsInitialized)
			{
				Initialize();
			}

			if (m_DefaultAnimationNames != null && m_DefaultAnimationNames.Length > 0)
			{
				ResetParameters();
				ResetTriggers();

				Hashtable parameters = new Hashtable();
				// Idles are queued, so they never cut off an animation that is already queued.
				parameters.Add(eAnimationParameters.QUEUE, true);
				parameters.Add(eAnimationParameters.SPEED, Speed);
				parameters.Add(eAnimationParameters.WRAP_MODE, m_WrapMode);

				if (!m_PlayDefaultAtRandom)
				{
					Play(m_DefaultAnimationNames[m_DefaultAnimationIndex], parameters);
					// With three names, the index runs 0, 1, 2, 0.
					m_DefaultAnimationIndex = (m_DefaultAnimationIndex + 1) % m_DefaultAnimationNames.Length;
				}
				else
				{
					// Random.Range with int bounds excludes the upper bound, so every index is
					// valid.
					Play(m_DefaultAnimationNames[Random.Range(0, m_DefaultAnimationNames.Length)], parameters);
				}
			}
		}

		public void PlayOnEnableAnimation()
		{
			if (m_OnEnabledAnimation)
			{
				ResetParameters();
				ResetTriggers();

				Play(m_OnEnabledAnimation.name);
			}
		}

		public void PauseAnimation()
		{
			// A disabled Animator does not update, so playback freezes at its current pose.
			InternalAnimator.enabled = false;
		}

		public void ResumeAnimation()
		{
			InternalAnimator.enabled = true;
		}
		#endregion

		#region Private Methods
		private void AddEventsToAnimationClip(AnimationClip animationClip)
		{
			AnimationEvent[] animationClipEvents = animationClip.events;

			bool startCallbackFound = false;
			bool endCallbackFound = false;

			#region Animation Events
			for (int i = 0; i < animationClipEvents.Length; i++)
			{
				AnimationEvent animationEvent = animationClipEvents[i];

				// Existing events are detected by function name, so a clip is never given a second
				// copy.
				startCallbackFound |= animationEvent.functionName == ON_ANIMATION_START_CALLBACK_NAME;
				endCallbackFound |= animationEvent.functionName == ON_ANIMATION_END_CALLBACK_NAME;
			}
			#endregion

			if (!startCallbackFound)
			{
				AnimationEvent animationEvent = new AnimationEvent();
				animationEvent.functionName = ON_ANIMATION_START_CALLBACK_NAME;
				animationEvent.time = 0.0f;

				animationClip.AddEvent(animationEvent);
			}

			if (!endCallbackFound)
			{
				AnimationEvent animationEvent = new AnimationEvent();
				animationEvent.functionName = ON_ANIMATION_END_CALLBACK_NAME;
				// Placed at the clip's length so it fires as the clip finishes.
				animationEvent.time = animationClip.length;

				animationClip.AddEvent(animationEvent);
			}
		}

		private bool AnimationExists(string animationName)
		{
			if (animationName == null)
			{
				return false;
			}

			RuntimeAnimatorController runtimeAnimatorController = InternalAnimator.runtimeAnimatorController;

			for (int i = 0; i < runtimeAnimatorController.animationClips.Length; i++)
			{
				AnimationClip animationClip = runtimeAnimatorController.animationClips[i];

				if (animationClip.name == animationName)
				{
					return true;
				}
			}

			// Runtime clips count as existing even when the controller lists only their slot.
			return m_RuntimeOverrideAnimationClips.ContainsKey(animationName);
		}

		private int GetMaxRuntimeAnimationClipCount()
		{
			RuntimeAnimatorController runtimeAnimatorController = InternalAnimator.runtimeAnimatorController;
			AnimationClip[] animationClips = runtimeAnimatorController.animationClips;
			int customAnimationCount = 0;

			// Counts placeholder slots by name, so any clip whose name contains "Custom" adds to
			// the capacity.
			for (int i = 0; i < animationClips.Length; i++)
			{
				AnimationClip clip = animationClips[i];

				string clipName = clip.name;

				if (clipName.Contains(RUNTIME_CLIP_NAME_PREFIX))
				{
					customAnimationCount++;
				}
			}

			return customAnimationCount;
		}

		private float GetSpeed()
		{
			// The Animator's "__Speed__" float is the source of truth once it exists, and m_Speed
			// is only a fallback.
			if (InternalAnimator != null && InternalAnimator.isInitialized)
			{
				m_Speed = InternalAnimator.GetFloat(SPEED_PARAMETER_ID);
			}

			return m_Speed;
		}

		private void Initialize()
		{
			if (m_IsInitialized)
			{
				return;
			}

			// The flag is set before anything else because the Speed setter below reads
			// InternalAnimator, which would otherwise call Initialize again.
			m_IsInitialized = true;
			m_AnimatorOverrideController = new AnimatorOverrideController();

			m_Animator = InitializeAnimator(m_AnimatorOverrideController);

			UpdateDefaultAnimationNames();

			m_InitialSpeed = m_Speed;
			m_InitialWrapMode = m_WrapMode;

			// Pushes the inspector speed into the Animator parameter.
			Speed = m_Speed;
		}

		private void UpdateDefaultAnimationNames()
		{
			if (m_DefaultAnimations != null)
			{
				int idleCount = m_DefaultAnimations.Length;
				m_DefaultAnimationNames = new string[idleCount];

				for (int i = 0; i < idleCount; i++)
				{
					AnimationClip animationClip = m_DefaultAnimations[i];

					// A null clip leaves a null name, which IsPlayingDefaultAnimation skips.
					if (animationClip != null)
					{
						m_DefaultAnimationNames[i] = animationClip.name;
					}
				}
			}
		}

		private Animator InitializeAnimator(AnimatorOverrideController animatorOverrideController = null)
		{
			// Inactive children are included, and the Animator that RequireComponent puts on this
			// object is among the results.
			Animator animatorComponent = GetComponentsInChildren<Animator>(true)[0];

			bool hasAnimatorComponent = animatorComponent != null && animatorComponent.runtimeAnimatorController != null;

			if (!hasAnimatorComponent)
			{
				Debug.LogWarning("There are no AnimationControllers on " + gameObject.name);
			}

			if (animatorOverrideController != null && hasAnimatorComponent)
			{
				bool isAnimatorOverrideController = animatorComponent.runtimeAnimatorController is AnimatorOverrideController;

				// An existing override controller is kept as it is, so runtime slots are assigned
				// on it directly.
				if (!isAnimatorOverrideController)
				{
					animatorOverrideController.name = animatorComponent.runtimeAnimatorController.name;
					animatorOverrideController.runtimeAnimatorController = animatorComponent.runtimeAnimatorController;

					// Outside play mode the original controller stays, so runtime slots cannot be
					// filled.
					if (Application.isPlaying)
					{
						animatorComponent.runtimeAnimatorController = animatorOverrideController;
					}
					else
					{
						Debug.LogWarning("You cannot call InitializeAnimator outside of play mode. Returning the non-overriden AnimatorController.");
					}
				}
			}

			return animatorComponent;
		}

		private bool IsPlayingDefaultAnimation()
		{
			for (int i = 0; i < m_DefaultAnimationNames.Length; i++)
			{
				string defaultAnimationName = m_DefaultAnimationNames[i];

				if (string.IsNullOrEmpty(defaultAnimationName))
				{
					continue;
				}

				if (IsPlaying(defaultAnimationName))
				{
					return true;
				}
			}

			return false;
		}

		private void PlayAnimation(string animationName, Hashtable parameters = null)
		{
			// Cleared first, so a name that does not exist leaves the component marked as not
			// playing.
			m_IsPlaying = false;

			bool didCrossFade = false;

			if (!AnimationExists(animationName))
			{
				return;
			}

			if (InternalAnimator != null && InternalAnimator.isInitialized && !string.IsNullOrEmpty(animationName))
			{
				m_IsPlaying = true;

				// Speed and wrap mode return to their initial values before the parameters below
				// override them for this play.
				ResetParameters();
				ResetTriggers();

				if (m_RuntimeOverrideAnimationClips.ContainsKey(animationName))
				{
					// A runtime clip is played through its slot trigger.
					animationName = m_RuntimeOverrideTriggers[animationName];
				}

				if (parameters != null)
				{
					if (parameters.ContainsKey(eAnimationParameters.SPEED))
					{
						SetSpeed((float)parameters[eAnimationParameters.SPEED]);
					}

					if (parameters.ContainsKey(eAnimationParameters.CLIP_ENDED_CALLBACK))
					{
						// Stored under the trigger name, which matches what m_LastAnimationName
						// will hold.
						m_OnClipEnded[animationName] = (System.Action<string>)parameters[eAnimationParameters.CLIP_ENDED_CALLBACK];
					}

					if (parameters.ContainsKey(eAnimationParameters.WRAP_MODE))
					{
						m_WrapMode = (WrapMode)parameters[eAnimationParameters.WRAP_MODE];
					}

					if (parameters.ContainsKey(eAnimationParameters.CROSSFADE) && (bool)parameters[eAnimationParameters.CROSSFADE])
					{
						didCrossFade = true;
						float crossFadeDuration = m_CrossFadeDuration;

						if (parameters.ContainsKey(eAnimationParameters.CROSSFADE_DURATION))
						{
							crossFadeDuration = (float)parameters[eAnimationParameters.CROSSFADE_DURATION];
						}

						// A crossfade moves to the state directly, so no trigger is set below.
						InternalAnimator.CrossFadeInFixedTime(animationName, crossFadeDuration);
					}
				}

				// Notifications go out only when the name changes; Play clears the name first so
				// that a direct replay still counts.
				if (m_LastAnimationName != animationName)
				{
					string lastAnimationName = m_LastAnimationName;

					#region Parameter Override
					// Play passes the name it cleared, so the ended notice still names the
					// previous animation.
					if (parameters != null &&
						parameters.ContainsKey(eAnimationParameters.LAST_ANIMATION_NAME) &&
						!string.IsNullOrEmpty((string)parameters[eAnimationParameters.LAST_ANIMATION_NAME]))
					{
						lastAnimationName = (string)parameters[eAnimationParameters.LAST_ANIMATION_NAME];
					}
					#endregion

					if (!string.IsNullOrEmpty(lastAnimationName))
					{
						NotifyObservers(new sNotification(ON_ANIMATION_ENDED, new object[] { gameObject, lastAnimationName }));
					}

					NotifyObservers(new sNotification(ON_PLAY_ANIMATION, new object[] { gameObject, animationName }));
				}
				
				if (parameters == null || !didCrossFade)
				{
					InternalAnimator.SetTrigger(animationName);
				}

				m_LastAnimationName = animationName;
				m_LastAnimationParameters = parameters;
			}
		}

		/// <summary>
		/// Queued animations come first, then idles if automatic play is on; otherwise playback is
		/// marked stopped.
		/// </summary>
		private void PlayNextAnimation()
		{
			if (m_AnimationQueue.Count > 0)
			{
				KeyValuePair<string, Hashtable> animationData = m_AnimationQueue.Dequeue();
				PlayAnimation(animationData.Key, animationData.Value);
			}
			else if (m_PlayAutomatically)
			{
				PlayDefaultAnimation();
			}
			else
			{
				m_IsPlaying = false;
			}
		}

		private void OnAnimationClipStart()
		{
			// In PingPong, a clip restarting while the speed is negative is turned forward again
			// and restarted from its beginning.
			if (m_WrapMode == WrapMode.PingPong && Speed < 0)
			{
				SetSpeed(-Speed);
				InternalAnimator.Play(m_LastAnimationName, -1, 0);
			}

			// The last play's SPEED wins; without one the speed returns to its initial value.
			if (m_LastAnimationParameters != null && m_LastAnimationParameters.ContainsKey(eAnimationParameters.SPEED))
			{
				SetSpeed((float)m_LastAnimationParameters[eAnimationParameters.SPEED]);
			}
			else
			{
				Speed = m_InitialSpeed;
			}
		}

		private void OnAnimationClipEnd()
		{
			string lastAnimationName = m_LastAnimationName;

			// These modes end playback after one pass.
			if (m_WrapMode == WrapMode.Once || m_WrapMode == WrapMode.ClampForever || m_WrapMode == WrapMode.Default || m_WrapMode == WrapMode.Clamp)
			{
				m_IsPlaying = false;
			}
			else if (m_AnimationQueue.Count == 0 && m_WrapMode == WrapMode.PingPong && Speed > 0)
			{
				SetSpeed(-Speed);
			}
			else if (m_AnimationQueue.Count == 0 && m_WrapMode == WrapMode.Loop)
			{
				PlayAnimation(m_LastAnimationName, m_LastAnimationParameters);
			}

			// The callback runs and the queue advances when the mode does not repeat, or when it
			// repeats but something is waiting in the queue.
			if ((m_WrapMode != WrapMode.Loop && m_WrapMode != WrapMode.PingPong && !string.IsNullOrEmpty(m_LastAnimationName)) ||
				((m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong) && m_AnimationQueue.Count > 0 && !string.IsNullOrEmpty(m_LastAnimationName)))
			{
				if (m_OnClipEnded.ContainsKey(m_LastAnimationName) && m_OnClipEnded[m_LastAnimationName] != null)
				{
					System.Action<string> callback = m_OnClipEnded[m_LastAnimationName];

					m_OnClipEnded.Remove(m_LastAnimationName);
					callback(m_LastAnimationName);
				}

				// ClampForever holds the last pose and does not advance, even when the queue is
				// not empty.
				if (m_WrapMode != WrapMode.ClampForever)
				{
					PlayNextAnimation();
				}
			}

			// PlayNextAnimation may have started another animation, so the ended notice is sent
			// only when nothing followed.
			if (!m_IsPlaying && !string.IsNullOrEmpty(lastAnimationName))
			{
				m_LastAnimationName = string.Empty;
				NotifyObservers(new sNotification(ON_ANIMATION_ENDED, new object[] { gameObject, lastAnimationName }));
			}
		}

		private void QueueAnimation(string animationName, Hashtable parameters = null)
		{
			if (string.IsNullOrEmpty(animationName))
			{
				Debug.LogWarningFormat(gameObject, "\"{0}\" does not exist in the AnimatorController.", animationName);
				return;
			}

			KeyValuePair<string, Hashtable> queuedAnimationData = new KeyValuePair<string, Hashtable>(animationName, parameters);
			m_AnimationQueue.Enqueue(queuedAnimationData);
		}

		private void ResetParameters()
		{
			// Assigning through the Speed setter also writes the Animator parameter.
			Speed = m_InitialSpeed;
			m_WrapMode = m_InitialWrapMode;
		}

		private void ResetTriggers()
		{
			AnimationClip[] animationClips = InternalAnimator.runtimeAnimatorController.animationClips;

			foreach (var animationClip in animationClips)
			{
				if (m_RuntimeOverrideAnimationClips.ContainsKey(animationClip.name))
				{
					// A runtime clip's trigger is its slot name, not its clip name.
					InternalAnimator.ResetTrigger(m_RuntimeOverrideTriggers[animationClip.name]);
				}
				else
				{
					InternalAnimator.ResetTrigger(animationClip.name);
				}
			}
		}

		private void SetSpeed(float speed)
		{
			m_Speed = speed;

			if (InternalAnimator != null && InternalAnimator.isInitialized)
			{
				InternalAnimator.SetFloat(SPEED_PARAMETER_ID, speed);
			}
		}
		#endregion
	}
}
