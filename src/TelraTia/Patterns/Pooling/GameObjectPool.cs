using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Patterns.Pooling
{
	/// <summary>
	/// Pool of inactive instances of a prefab, kept as children of the pool. Get hands one out (making a new
	/// one when the pool is empty), Release takes it back; TemporalFill prewarms the pool over several frames.
	/// </summary>
	public class GameObjectPool : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private		GameObject				m_Prefab			= null;

		private		Stack<GameObject>		m_Available			= new Stack<GameObject>();
		private		Coroutine				m_FillCoroutine		= null;

		#endregion

		#region Properties

		/// <summary>
		/// Number of instances waiting in the pool.
		/// </summary>
		public int AvailableCount
		{
			get { return m_Available.Count; }
		}

		#endregion

		#region MonoBehaviour Methods

		private void OnDestroy()
		{
			m_Available.Clear();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Fills the pool up to 'count' available instances, one instance every 'interval' seconds
		/// so the instantiation cost is spread over time.
		/// </summary>
		public void TemporalFill(int count, float interval)
		{
			if (m_FillCoroutine != null)
			{
				StopCoroutine(m_FillCoroutine);
				m_FillCoroutine = null;
			}

			if (m_Prefab == null || count <= m_Available.Count)
			{
				return;
			}

			if (gameObject.activeInHierarchy)
			{
				m_FillCoroutine = StartCoroutine(Fill(count, interval));
			}
			else
			{
				while (m_Available.Count < count)
				{
					Release(CreateInstance());
				}
			}
		}

		/// <summary>
		/// Takes an inactive instance out of the pool (a new one when the pool is empty); null without a prefab.
		/// </summary>
		public GameObject Get()
		{
			while (m_Available.Count > 0)
			{
				GameObject pooled = m_Available.Pop();
				if (pooled != null)
				{
					return pooled;
				}
			}

			return m_Prefab != null ? CreateInstance() : null;
		}

		/// <summary>
		/// Puts an instance back: deactivated and parented under the pool.
		/// </summary>
		public void Release(GameObject instance)
		{
			if (instance == null || m_Available.Contains(instance))
			{
				return;
			}

			instance.SetActive(false);
			instance.transform.SetParent(transform, false);
			m_Available.Push(instance);
		}

		#endregion

		#region Private Methods

		private IEnumerator Fill(int count, float interval)
		{
			while (m_Available.Count < count)
			{
				Release(CreateInstance());

				if (interval > 0.0f)
				{
					yield return new WaitForSeconds(interval);
				}
				else
				{
					yield return null;
				}
			}

			m_FillCoroutine = null;
		}

		private GameObject CreateInstance()
		{
			GameObject instance = Instantiate(m_Prefab, transform);
			instance.name = m_Prefab.name;
			instance.SetActive(false);
			return instance;
		}

		#endregion
	}
}
