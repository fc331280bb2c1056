/*
 * Collects dialog settings and callbacks through properties and, when ShowDialog is called, turns
 * them into a string-keyed parameter dictionary passed to FlowManager.TriggerAction with additive
 * scene loading. The dialog that opens reports back only through three Action values placed in
 * that dictionary, which forward to the Cancelled, Closed and Confirmed events. Set properties,
 * buttons and content before calling ShowDialog, since their values are read at that moment; the
 * button dictionary and content list are passed as the same objects, not as copies.
 */
using TelraTia.BelnoTra.Styles;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace TelraTia.BelnoTra.Views.Dialogs
{
    public class DialogBuilder
    {
        private const string DEBUG_TAG = "BelnoTra";

        [SerializeField]
        private BUIStyleResource m_Style;

        [SerializeField]
        private bool m_IsLocalized;

        [SerializeField]
        private string m_CancelButtonText;

        [SerializeField]
        private string m_ConfirmButtonText;

        [SerializeField]
        private string m_MessageText;

        [SerializeField]
        private string m_TitleText;

        [SerializeField]
        private bool m_IsBackgroundButtonEnabled = true;

        /// <summary>
        /// Default action name sent to the FlowManager; a null or empty value makes ShowDialog do
        /// nothing.
        /// </summary>
        [SerializeField]
        private string m_FlowAction = "GO_TO_DIALOG_PROMPT";

        private event Action m_Cancelled;
        private event Action m_Closed;
        private event Action m_Confirmed;


        /// <summary>
        /// Keyed by button label, so each label maps to exactly one action.
        /// </summary>
        private Dictionary<string, Action> m_DynamicButtons = new Dictionary<string, Action>();

        /// <summary>
        /// Extra entries merged last by CreateFlowParameters, replacing any built-in key of the
        /// same name.
        /// </summary>
        private Dictionary<string, object> m_FlowParameters = new Dictionary<string, object>();

        private IList<RectTransform> m_DynamicContent = new List<RectTransform>();

        private bool m_IsCloseButtonActive = true;


        /// <summary>
        /// Only the reference is read-only; callers add or replace entries on the returned
        /// dictionary directly.
        /// </summary>
        public Dictionary<string, object> FlowParameters
        {
            get { return m_FlowParameters; }
        }

        public BUIStyleResource Style
        {
            get { return m_Style; }
            set { m_Style = value; }
        }

        public bool IsBackgroundButtonEnabled
        {
            get { return m_IsBackgroundButtonEnabled; }
            set { m_IsBackgroundButtonEnabled = value; }
        }

        public bool IsLocalized
        {
            get { return m_IsLocalized; }
            set { m_IsLocalized = value; }
        }

        public string CancelButtonText
        {
            get { return m_CancelButtonText; }
            set { m_CancelButtonText = value; }
        }

        public string ConfirmButtonText
        {
            get { return m_ConfirmButtonText; }
            set { m_ConfirmButtonText = value; }
        }

        public string FlowAction
        {
            get { return m_FlowAction; }
            set { m_FlowAction = value; }
        }

        public string MessageText
        {
            get { return m_MessageText; }
            set { m_MessageText = value; }
        }

        public string TitleText
        {
            get { return m_TitleText; }
            set { m_TitleText = value; }
        }

        public event Action Cancelled
        {
            add { m_Cancelled += value; }
            remove { m_Cancelled -= value; }
        }

        public event Action Closed
        {
            add { m_Closed += value; }
            remove { m_Closed -= value; }
        }

        public event Action Confirmed
        {
            add { m_Confirmed += value; }
            remove { m_Confirmed -= value; }
        }

        public bool IsCloseButtonActive
        {
            get { return m_IsCloseButtonActive; }
            set { m_IsCloseButtonActive = value; }
        }

        /// <summary>
        /// Ignores empty labels, null actions and labels already added, so the first action for a
        /// label wins: adding "OK" twice keeps the first callback.
        /// </summary>
        public void AddButton( string text, Action action )
        {
            if ( !string.IsNullOrEmpty( text ) && action != null && !m_DynamicButtons.ContainsKey( text ) )
            {
                m_DynamicButtons.Add( text, action );
            }
        }

        public void AddContent( RectTransform content )
        {
            // Null content is dropped, so the list never holds null entries.
            if ( content != null )
            {
                m_DynamicContent.Add( content );
            }
        }

        public void ShowDialog()
        {
            var parameters = CreateFlowParameters();
            TriggerFlowAction( m_FlowAction, parameters );
        }

        /// <summary>
        /// An event with no subscribers is null, and invoking it directly would throw
        /// NullReferenceException.
        /// </summary>
        private static void SafeInvoke( Action action )
        {
            if ( action != null )
            {
                action();
            }
        }

        private static void TriggerFlowAction( string action, Dictionary<string, object> parameters = null )
        {
            // With no FlowManager instance or no action name, the request is dropped silently and
            // none of the callbacks will ever fire.
            if ( !FlowManager.IsInstanceNull && !string.IsNullOrEmpty( action ) )
            {
                FlowManager.Instance.TriggerAction( action, parameters, null, LoadSceneMode.Additive );
            }
        }

        private Dictionary<string, object> CreateFlowParameters()
        {
            // These wrappers read the event fields only when invoked, so handlers subscribed after
            // ShowDialog still receive the callback.
            var cancelledAction = new Action( OnDialogCancelled );
            var closedAction = new Action( OnDialogClosed );
            var confirmedAction = new Action( OnDialogConfirmed );

            var parameters = new Dictionary<string, object>()
            {
                { "STYLE", m_Style },
                { "DYNAMIC_BUTTONS", m_DynamicButtons },
                { "DYNAMIC_CONTENT", m_DynamicContent },
                { "IS_BACKGROUND_BUTTON_ENABLED", m_IsBackgroundButtonEnabled },
                { "IS_LOCALIZED", m_IsLocalized },
                { "IS_CLOSE_BUTTON_ACTIVE", m_IsCloseButtonActive },

                { "CANCELLED_ACTION", cancelledAction },
                { "CLOSED_ACTION", closedAction },
                { "CONFIRMED_ACTION", confirmedAction },
                { "NO_BUTTON", m_CancelButtonText },
                { "YES_BUTTON", m_ConfirmButtonText },
                { "MESSAGE", m_MessageText },
                { "TITLE", m_TitleText }
            };

            // For example, FlowParameters["TITLE"] = "Quit?" replaces the TitleText value, because
            // the indexer overwrites the key added above.
            foreach ( var item in m_FlowParameters )
            {
                parameters[item.Key] = item.Value;
            }

            return parameters;
        }

        private void OnDialogCancelled()
        {
            SafeInvoke( m_Cancelled );
        }

        private void OnDialogClosed()
        {
            SafeInvoke( m_Closed );
        }

        private void OnDialogConfirmed()
        {
            SafeInvoke( m_Confirmed );
        }

        private static class FlowActionKeys
        {
            public const string CLOSE = "CLOSE";
        }

    }
}
