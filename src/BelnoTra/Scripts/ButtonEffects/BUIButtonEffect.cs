using UnityEngine;

using TelraTia.BelnoTra.Configurations;
using TelraTia.BelnoTra.Initialization;

namespace TelraTia.BelnoTra
{
	/// <summary>
	/// Something a BelnoTra button does when released. Sits beside the button (<see cref="IBUIButton"/>) on its
	/// GameObject; its settings can be overridden from the BelnoTra configuration ("ButtonEffects") under <see cref="m_ConfigID"/>.
	/// </summary>
	public abstract class BUIButtonEffect : MonoBehaviour
	{
		[Header("Button Effect")]
		[SerializeField]
		[Tooltip("Id of this effect's entry in the BelnoTra configuration's ButtonEffects.")]
		protected string m_ConfigID = string.Empty;

		private IBUIButton m_Button;

		#region Unity Methods

		protected virtual void Awake()
		{
			m_Button = GetComponent<IBUIButton>();
			if (m_Button != null)
			{
				m_Button.Released += OnButtonReleased;
			}
		}

		protected virtual void OnEnable()
		{
			BUIInitializer.ConfigurationUpdated += HandleConfigurationUpdated;
			HandleConfigurationUpdated(BUIInitializer.Configuration);
		}

		protected virtual void OnDisable()
		{
			BUIInitializer.ConfigurationUpdated -= HandleConfigurationUpdated;
		}

		protected virtual void OnDestroy()
		{
			if (m_Button != null)
			{
				m_Button.Released -= OnButtonReleased;
				m_Button = null;
			}
		}

		#endregion

		#region BUIButtonEffect

		/// <summary>
		/// Called when the button is released.
		/// </summary>
		protected virtual void OnButtonReleased(IBUIButton button)
		{
		}

		/// <summary>
		/// Called with the BelnoTra configuration when the effect is enabled and whenever the configuration is updated.
		/// </summary>
		protected virtual void OnConfigurationUpdated(BelnoTraConfiguration config)
		{
		}

		#endregion

		private void HandleConfigurationUpdated(BelnoTraConfiguration config)
		{
			if (config != null && m_ConfigID != null)
			{
				OnConfigurationUpdated(config);
			}
		}
	}
}
