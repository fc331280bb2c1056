/*
 * Drives the reveal of a map node with several branches, where each neighbor side has its own
 * group of renderers, its own cloned reveal material and its own reveal state. A reveal enters
 * from a start side: the start branch opens first, then the other closed branches whose neighbor
 * revealNodes allows. OnRevealDone then passes the reveal on to those neighbors from their
 * opposite side, handing over any particle that traveled toward them. A branch's progress is the
 * _AlphaCutoff value animated by RevealParts, and the node ends REVEALED only when every branch is
 * open, otherwise PARTIAL. RevealImmediate spreads the same way without animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using System;

public class IntersectionMapNode : MapNode
{
	// ==============================================================
	// MemberVariables
	// ==============================================================
	[System.Serializable]
	public class RevealVisuals
	{
		public enum eRevealState
		{
			UNREVEALED,
			REVEALING,
			REVEALED
		}
		/// <summary>
		/// One branch of the node: the renderers, masks and progress that belong to a single
		/// neighbor side, found elsewhere by this value.
		/// </summary>
		public MapNode.eNeighborPositions NeighborPosition;
		public List<Renderer> Visuals = new List<Renderer>();
		public eRevealState RevealState;
		/// <summary>
		/// Masks keyed by the side a sweep starts from; SetRevealMask picks the one whose
		/// StartPosition matches.
		/// </summary>
		public List<RevealMask> RevealMasks = new List<RevealMask>();

		/// <summary>
		/// Per-branch clone of the available material, created lazily so each branch can carry its
		/// own mask and cutoff.
		/// </summary>
		protected Material m_RevealMaterial;

		/// <summary>
		/// A branch still REVEALING already counts as revealed, so checks elsewhere treat it as
		/// done; setting false returns it to UNREVEALED.
		/// </summary>
		public bool IsRevealed
		{
			set { RevealState = value ? eRevealState.REVEALED : eRevealState.UNREVEALED; }
			get { return RevealState != eRevealState.UNREVEALED; }
		}

		public void SetSharedMaterial(Material newSharedMaterial)
		{
			foreach (Renderer renderer in Visuals)
			{
				renderer.sharedMaterial = newSharedMaterial;
			}
		}

		/// <summary>
		/// Creates and assigns the clone only when none exists; after ClearRevealMaterial the next
		/// call builds a fresh clone and reassigns it to every renderer.
		/// </summary>
		public void SetRevealMaterial()
		{
			if (m_RevealMaterial == null)
			{
				InitializeRevealMaterial();

				SetSharedMaterial(m_RevealMaterial);
			}
		}

		/// <summary>
		/// Logs an error and leaves the texture unchanged when no mask exists for the side; shader
		/// properties are written only if the material defines them.
		/// </summary>
		public void SetRevealMask(MapNode.eNeighborPositions startPosition)
		{
			SetRevealMaterial();

			RevealMask revealMask = RevealMasks.Find(rm => rm.StartPosition == startPosition);
			if (revealMask != null)
			{
				if (m_RevealMaterial.HasProperty("_MaskTex"))
				{
					m_RevealMaterial.SetTexture("_MaskTex", revealMask.Mask);
				}

				if (m_RevealMaterial.HasProperty("_MinAlpha"))
				{
					m_RevealMaterial.SetFloat("_MinAlpha", MapNode.m_SetLockedTransparency);
				}
			}
			else
			{
				Debug.LogError("No reveal mask found for provided start position: " + startPosition);
			}
		}

		/// <summary>
		/// Ignored until the reveal material exists, so a branch that has never been masked does
		/// not react to cutoffs.
		/// </summary>
		public void SetRevealCutoff(float cutoff)
		{
			if (m_RevealMaterial != null && m_RevealMaterial.HasProperty("_AlphaCutoff"))
			{
				m_RevealMaterial.SetFloat("_AlphaCutoff", cutoff);
			}
		}

		public void ClearRevealMaterial()
		{
			m_RevealMaterial = null;
		}

		private void InitializeRevealMaterial()
		{
			if (m_RevealMaterial == null)
			{
				m_RevealMaterial = Material.Instantiate(MapNode.m_AvailableSharedMaterial);
				m_RevealMaterial.name = m_RevealMaterial.name.Replace("Available", "Reveal");
				m_RevealMaterial.shader = Shader.Find("Landano Studios/Color Ramp Alpha Cutoff");
			}
		}
	}
	/// <summary>
	/// Lookups take the first entry for a side and log an error when a side has none.
	/// </summary>
	[SerializeField] protected List<RevealVisuals> m_RevealVisuals = new List<RevealVisuals>();

	// ==============================================================
	// MEMBERIMPLEMENTED OVERRIDE METHODS
	// ==============================================================
	public override void ResetProgression(eCharacterId character, int targetIndex)
	{
		// After the base reset, every branch drops its reveal material and returns to UNREVEALED,
		// so the next reveal clones a fresh material.
		base.ResetProgression(character, targetIndex);

		foreach (RevealVisuals visuals in m_RevealVisuals)
		{
			visuals.ClearRevealMaterial();
			visuals.IsRevealed = false;
		}
	}

	public override void Reveal(eNeighborPositions startPosition, List<MapNode> revealTargets, List<MapNode> revealNodes, float time, ParticleSystem revealParticle, System.Action onDone = null)
	{
		base.Reveal(startPosition, revealTargets, revealNodes, time, revealParticle, onDone);

		//Loop back and make adjustments to the reveal state if necessary (because the base method assumes a single path unlock)
		foreach (RevealVisuals visuals in m_RevealVisuals)
		{
			// Because REVEALING counts as revealed, only branches the base reveal did not reach at
			// all force PARTIAL here.
			if (!visuals.IsRevealed)
			{
				m_RevealState = eRevealState.PARTIAL;
				break;
			}
		}
	}

	/// <summary>
	/// Instant counterpart of the animated reveal. Branches are masked from their own side with
	/// cutoff 1 and marked revealed, and the reveal recurses into each allowed neighbor from the
	/// opposite side; an empty revealNodes list allows every neighbor. A node already REVEALED does
	/// nothing on the full path.
	/// </summary>
	public override void RevealImmediate(eNeighborPositions startPosition, List<MapNode> revealTargets, List<MapNode> revealNodes)
	{
		m_CurrentRevealStartPosition = startPosition;

		if (m_LevelIcon != null)
		{
			m_LevelIcon.transform.localPosition = Vector3.zero;
		}

		if (!IsRevealPartial(revealTargets))
		{
			if (m_RevealState != eRevealState.REVEALED)
			{
				foreach (eNeighborPositions position in m_ValidNeighborPositions)
				{
					if (m_Neighbors[(int)position] != null)
					{
						if (revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)position]))
						{
							RevealVisuals visuals = GetRevealVisualsForPosition(position);
							visuals.SetRevealMask(position);
							visuals.SetRevealCutoff(1f);
							visuals.IsRevealed = true;

							m_Neighbors[(int)position].RevealImmediate(GetOppositePosition(position), revealTargets, revealNodes);
						}
					}
				}

				//If all of the visuals are revealed and unlocked, mark reveal state as revealed, otherwise partial
				bool isFullReveal = true;
				foreach (RevealVisuals visuals in m_RevealVisuals)
				{
					if (!visuals.IsRevealed)
					{
						isFullReveal = false;
						break;
					}
				}

				if (isFullReveal)
				{
					// With every branch open, the renderers return to the shared available
					// material and the node drops its own reveal material.
					SetSharedMaterial(MapNode.m_AvailableSharedMaterial);
					m_RevealMaterial = null;
					m_RevealState = eRevealState.REVEALED;
				}
				else
				{
					m_RevealState = eRevealState.PARTIAL;
				}
			}
		}
		else
		{
			// Partial reveal: only the branch facing the start side opens, the node stays PARTIAL
			// and no neighbor is visited.
			m_RevealState = eRevealState.PARTIAL;

			RevealVisuals visuals = GetRevealVisualsForPosition(startPosition);
			if (visuals != null)
			{
				visuals.SetRevealMask(startPosition);
				visuals.SetRevealCutoff(1f);
				visuals.IsRevealed = true;
			}
		}
	}

	// ==============================================================
	// VIRTUAL METHODS
	// ==============================================================
	protected override void SetRoughOverlay()
	{
		// Each rough bleed object is shown or hidden with m_IsRough; the base implementation is
		// not called.
		m_RoughBleeds.ForEach(rb => rb.Bleed.SetActive(m_IsRough));
	}

	protected override void SetRevealMask(eNeighborPositions startPosition)
	{
		// Only the start branch is masked, and only while it is unrevealed, so a branch that is
		// revealing or revealed keeps its current mask.
		RevealVisuals visuals = GetRevealVisualsForPosition(startPosition);
		if (visuals != null && !visuals.IsRevealed)
		{
			visuals.SetRevealMask(startPosition);
		}
	}

	protected override void SetRevealCutoff(float cutoff)
	{
		// Applied to every branch; branches without a reveal material ignore it.
		m_RevealVisuals.ForEach(v => v.SetRevealCutoff(cutoff));
	}

	/// <summary>
	/// isStartPartial is true when the start branch exists and is unrevealed, and
	/// StartRevealParticle receives its negation: an already open or missing start branch starts
	/// the particle animation halfway and leaves anchor sides unflipped.
	/// </summary>
	protected override IEnumerator RevealCoroutine(eNeighborPositions startPosition, List<MapNode> revealTargets, List<MapNode> revealNodes, float time, float targetRatio = 1f, ParticleSystem particle = null, Action onDone = null)
	{
		if (particle != null)
		{
			RevealVisuals startVisuals = m_RevealVisuals.Find(v => v.NeighborPosition == startPosition);

			bool isStartPartial = startVisuals != null && !startVisuals.IsRevealed;

			this.StartStoppableCoroutine(StartRevealParticle(startPosition, revealNodes, particle, !isStartPartial), true);
		}
			
		// Partial reveal animates only the start branch, even if it is already marked revealed.
		if (IsRevealPartial(revealTargets))
		{
			List<RevealVisuals> visualsToReveal = m_RevealVisuals.FindAll(v => v.NeighborPosition == startPosition);
			visualsToReveal.ForEach(v => v.SetRevealMask(v.NeighborPosition));

			yield return RevealParts(visualsToReveal, time, targetRatio);
		}
		else
		{
			// Full reveal runs in two steps: the start branch if still closed, then the other
			// closed branches whose neighbor revealNodes allows.
			List<RevealVisuals> visualsToReveal = m_RevealVisuals.FindAll(v => v.NeighborPosition == startPosition && !v.IsRevealed);
			if (visualsToReveal != null && visualsToReveal.Count > 0)
			{
				visualsToReveal.ForEach(v => v.SetRevealMask(v.NeighborPosition));

				yield return RevealParts(visualsToReveal, time, targetRatio);
			}

			visualsToReveal = m_RevealVisuals.FindAll(v => v.NeighborPosition != startPosition && !v.IsRevealed && (revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)v.NeighborPosition])));
			if (visualsToReveal != null && visualsToReveal.Count > 0)
			{
				// isFullReveal holds when the branches about to animate plus those already open
				// cover the whole list; RevealParts then uses full timing and calls
				// OnFullRevealDone at the end of its second pass.
				bool isFullReveal = m_RevealVisuals.FindAll(v => visualsToReveal.Contains(v) || v.IsRevealed).Count == m_RevealVisuals.Count;
				// These outer branches take the mask for the side opposite their own position.
				visualsToReveal.ForEach(v => v.SetRevealMask(GetOppositePosition(v.NeighborPosition)));
				yield return RevealParts(visualsToReveal, time, targetRatio, isFullReveal);
			}
		}

		// Particles are stopped and collected first so each neighbor can continue on the path that
		// faces it.
		OnRevealDone(startPosition, revealTargets, revealNodes, time, StopRevealParticles(), onDone);
	}

	/// <summary>
	/// Spreads a full reveal to every allowed neighbor except the start side, each entered from its
	/// opposite side with the particle collected for that side, if any. onDone is invoked here and
	/// is also passed to each neighbor's Reveal.
	/// </summary>
	protected void OnRevealDone(eNeighborPositions startPosition, List<MapNode> revealTargets, List<MapNode> revealNodes, float time, Dictionary<eNeighborPositions, ParticleSystem> particles, Action onDone = null)
	{
		if (!IsRevealPartial(revealTargets))
		{
			foreach (eNeighborPositions position in m_ValidNeighborPositions)
			{
				if (position != startPosition && m_Neighbors[(int)position] != null)
				{
					if (revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)position]))
					{
						ParticleSystem oppositeParticle = particles.ContainsKey(position) ? particles[position] : null;
						m_Neighbors[(int)position].Reveal(GetOppositePosition(position), revealTargets, revealNodes, time, oppositeParticle, onDone);
					}
				}
			}

			//If all of the visuals are revealed, mark reveal state as revealed, otherwise partial
			bool isFullReveal = true;
			foreach (RevealVisuals visuals in m_RevealVisuals)
			{
				if (!visuals.IsRevealed)
				{
					isFullReveal = false;
					break;
				}
			}

			if (isFullReveal)
			{
				m_RevealState = eRevealState.REVEALED;
			}
			else
			{
				m_RevealState = eRevealState.PARTIAL;
			}
		}
		else
		{
			m_RevealState = eRevealState.PARTIAL;
		}

		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Clearing the branch materials makes a later SetRevealMaterial create new clones instead of
	/// reusing the finished ones.
	/// </summary>
	protected override void OnFullRevealDone()
	{
		base.OnFullRevealDone();

		foreach (RevealVisuals visuals in m_RevealVisuals)
		{
			visuals.ClearRevealMaterial();
		}
	}

	/// <summary>
	/// Stops every active particle under the animator and keeps, per side, the first one whose
	/// parent name has a side as its second underscore segment. Kept particles are reparented to
	/// this node; the others stay under the animator, which is then deactivated.
	/// </summary>
	protected Dictionary<eNeighborPositions, ParticleSystem> StopRevealParticles()
	{
		Dictionary<eNeighborPositions, ParticleSystem> particles = new Dictionary<eNeighborPositions, ParticleSystem>();

		if (m_ParticleAnimator != null)
		{
			ParticleSystem[] particleSystems = m_ParticleAnimator.GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < particleSystems.Length; i++)
			{
				if (particleSystems[i].gameObject.activeInHierarchy)
				{
					particleSystems[i].Stop();

					string[] particleAnchorNameSegments = particleSystems[i].transform.parent.name.Split('_');
					if (particleAnchorNameSegments.Length > 1)
					{
						eNeighborPositions neighborPosition = (eNeighborPositions)System.Enum.Parse(typeof(eNeighborPositions), particleAnchorNameSegments[1]);
						if (!particles.ContainsKey(neighborPosition))
						{
							particles.Add(neighborPosition, particleSystems[i]);
							particleSystems[i].transform.parent = transform; //In case we disable the animator, we still need to keep particles from fading out
						}
					}
				}
			}

			m_ParticleAnimator.gameObject.SetActive(false);
		}

		return particles;
	}

	// ==============================================================
	// PRIVATE METHODS
	// ==============================================================
	IEnumerator RevealParts(List<RevealVisuals> revealVisuals, float time, float targetRatio, bool isFullReveal = false)
	{
		foreach (var v in revealVisuals)
		{
			v.RevealState = RevealVisuals.eRevealState.REVEALING;
		}

		bool isActiveGarage = m_LevelIcon is GarageLevelIcon && (m_LevelIcon as GarageLevelIcon).IsActive;
		if (!isActiveGarage)
		{
			// Example, not a full reveal, time 2: the first pass runs over about 1 second with
			// cutoff 0 to 1; the second pass receives that halved time, halves it to 0.5 and loops
			// while ratio is below 0.15, so cutoff 1 to 1.15 takes about 0.075 seconds. A full
			// reveal keeps the whole time but starts the clock halfway.
			time = isFullReveal ? time : (time / 2f);
			float currentTime = Time.deltaTime + (isFullReveal ? time / 2f : 0f);
			float ratio = 0f;
			float ratioOffset = targetRatio <= 1f ? 0f : 1f;
			// Ends once ratio + ratioOffset reaches targetRatio; ratio itself is capped at
			// targetRatio.
			while (ratio + ratioOffset < targetRatio)
			{
				ratio = Mathf.Min(currentTime / time, targetRatio);
				foreach (RevealVisuals v in revealVisuals)
				{
					v.SetRevealCutoff(ratio + ratioOffset);
				}

				currentTime += Time.deltaTime;
				yield return null;
			}
		}

		foreach (RevealVisuals v in revealVisuals)
		{
			v.SetRevealCutoff(targetRatio);
			v.IsRevealed = true;
		}
		
		if (targetRatio <= 1f)
		{
			// The follow-up pass is started separately rather than awaited.
			this.StartStoppableCoroutine(RevealParts(revealVisuals, time, 1.15f, isFullReveal), true);
		}
		else if(isFullReveal)
		{
			OnFullRevealDone();
		}
	}

	/// <summary>
	/// Returns the first branch for the side, or null after logging an error.
	/// </summary>
	RevealVisuals GetRevealVisualsForPosition(eNeighborPositions position)
	{
		if (m_RevealVisuals != null)
		{
			RevealVisuals visuals =  m_RevealVisuals.Find(v => v.NeighborPosition == position);
			if(visuals == null)
			{
				Debug.LogError("No reveal visuals defined for " + position + ". Returning null.");
			}

			return visuals;
		}
		else
		{
			Debug.LogError("No reveal visuals defined. Returning null.");
			return null;
		}
	}

	/// <summary>
	/// Runs only with a particle, an animator and animation entries. The clip for the start side
	/// plays from normalized time 0, or 0.5 when isRevealPartial is true. After one frame, each
	/// anchor whose name has a side as its second underscore segment receives a particle if the
	/// matching branch is not yet REVEALED and its neighbor is allowed.
	/// </summary>
	IEnumerator StartRevealParticle(eNeighborPositions startPosition, List<MapNode> revealNodes, ParticleSystem particle, bool isRevealPartial = false)
	{
		if (particle != null && m_ParticleAnimator != null && m_RevealParticleAnims != null)
		{
			m_ParticleAnimator.gameObject.SetActive(true);

			List<Transform> particleAnchors = new List<Transform>();
			GenericFunctions.FindAllTransformsContainingName(PARTICLE_ANCHOR_NAME, m_ParticleAnimator.transform, ref particleAnchors, false, false);

			//Play the reveal particle animation
			if (particleAnchors.Count > 0)
			{
				RevealParticleAnim revealParticleAnim = m_RevealParticleAnims.Find(rp => rp.StartPosition == startPosition);
				if (revealParticleAnim != null)
				{
					m_ParticleAnimator.Play(revealParticleAnim.Clip.name, 0, isRevealPartial ? 0.5f : 0);
				}

				yield return null;

				//Play the reveal particles along the animation paths (animation plays the reveal particle animation)
				if (particle != null)
				{
					//Loop over each of the particle anchors (the animation will guide us to the proper start and end position)
					for (int i = 0; i < particleAnchors.Count; i++)
					{
						string[] anchorNameSegments = particleAnchors[i].name.Split('_');
						if (anchorNameSegments.Length > 1)
						{
							eNeighborPositions particlePosition = (eNeighborPositions)System.Enum.Parse(typeof(eNeighborPositions), anchorNameSegments[1]);
							// Unless isRevealPartial, the anchor side is flipped to its opposite
							// before looking up the branch.
							particlePosition = isRevealPartial ? particlePosition : GetOppositePosition(particlePosition);

							//If we have reveal visuals that match the anchor position...
							RevealVisuals visuals = m_RevealVisuals.Find(v => v.NeighborPosition == particlePosition);
							if (visuals != null && visuals.RevealState != RevealVisuals.eRevealState.REVEALED)
							{
								//Don't waste particles if there's nothing on the other end
								bool isValidPath = revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)visuals.NeighborPosition]);
								if (isValidPath)
								{
									//Initialize and play_all the matching particles
									//We instantiate the ParticleSystems because they are children of that animated "ParticlePath_" GameObjects
									ParticleSystem instanceParticle = (i > 0 ? Instantiate(particle) : particle);
									m_LiveParticles.Add(instanceParticle);

									instanceParticle.transform.parent = particleAnchors[i];
									instanceParticle.transform.localPosition = Vector3.zero;
									instanceParticle.transform.localRotation = Quaternion.identity;

									instanceParticle.Play();
								}
							}
						}
					}
				}
			}
		}
	}
}
