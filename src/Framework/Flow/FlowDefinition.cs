using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace TelraTia.FlowState
{
	/// <summary>
	/// An action of the flow definition: the view it goes to (or CLOSE), or the callback among the current
	/// view's parameters that it calls, and the parameters it adds to the ones given by the caller.
	/// </summary>
	public class ActionNode
	{
		#region Properties

		public string Key { get; private set; }

		/// <summary>
		/// Key of the target view, CLOSE, or empty when the current view handles the action itself.
		/// </summary>
		public string TargetViewKey { get; private set; }

		/// <summary>
		/// Key of a System.Action among the current view's opening parameters to call instead of moving (e.g. CONFIRMED_ACTION).
		/// When the view was not given that callback, the action goes to its target.
		/// </summary>
		public string CallbackKey { get; private set; }

		/// <summary>
		/// Parameters the action adds; those given by the caller win.
		/// </summary>
		public Dictionary<string, string> Parameters { get; private set; }

		#endregion

		public ActionNode(string key, string targetViewKey, string callbackKey)
		{
			Key = key;
			TargetViewKey = targetViewKey;
			CallbackKey = callbackKey;
			Parameters = new Dictionary<string, string>();
		}
	}

	/// <summary>
	/// The flow definition read from XML:
	/// &lt;Flow&gt;
	///   &lt;View key="..." scene="..." [popup="true"] [context="..."] [telemetry="false"] [closedCallback="..."]&gt; [&lt;Action .../&gt;...] &lt;/View&gt;
	///   &lt;Action key="..." [target="VIEW_KEY|CLOSE"] [callback="..."]&gt; [&lt;Param key="..." value="..."/&gt;...] &lt;/Action&gt;
	/// &lt;/Flow&gt;
	/// </summary>
	public class FlowDefinition
	{
		#region Constants

		private const string VIEW_ELEMENT = "View";
		private const string ACTION_ELEMENT = "Action";
		private const string PARAM_ELEMENT = "Param";

		#endregion

		#region Private fields

		private Dictionary<string, ViewNode> m_Views = new Dictionary<string, ViewNode>();
		private Dictionary<string, ActionNode> m_Actions = new Dictionary<string, ActionNode>();

		#endregion

		#region Properties

		public IEnumerable<ViewNode> Views { get { return m_Views.Values; } }

		public IEnumerable<ActionNode> Actions { get { return m_Actions.Values; } }

		#endregion

		#region Public methods

		/// <summary>
		/// Reads a flow definition from its XML text.
		/// </summary>
		public static FlowDefinition Parse(string xmlText)
		{
			FlowDefinition definition = new FlowDefinition();

			XmlDocument document = new XmlDocument();
			document.LoadXml(xmlText);

			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;

				if (element == null)
				{
					continue;
				}

				if (element.Name == VIEW_ELEMENT)
				{
					ViewNode view = ReadView(element);
					definition.m_Views[view.Key] = view;
				}
				else if (element.Name == ACTION_ELEMENT)
				{
					ActionNode action = ReadAction(element);
					definition.m_Actions[action.Key] = action;
				}
			}

			// Report the actions that lead nowhere
			foreach (ActionNode action in definition.AllActions())
			{
				if (!string.IsNullOrEmpty(action.TargetViewKey) && action.TargetViewKey != FlowManager.CLOSE_ACTION_KEY && !definition.m_Views.ContainsKey(action.TargetViewKey))
				{
					Debug.LogError(string.Format("FlowDefinition: action '{0}' targets unknown view '{1}'", action.Key, action.TargetViewKey));
				}
			}

			return definition;
		}

		public ViewNode GetView(string viewKey)
		{
			ViewNode view;

			if (viewKey != null && m_Views.TryGetValue(viewKey, out view))
			{
				return view;
			}

			return null;
		}

		/// <summary>
		/// Finds an action, first among the given view's own actions, then among the global ones.
		/// </summary>
		public ActionNode FindAction(ViewNode currentView, string actionKey)
		{
			ActionNode action;

			if (actionKey == null)
			{
				return null;
			}

			if (currentView != null && currentView.Actions.TryGetValue(actionKey, out action))
			{
				return action;
			}

			if (m_Actions.TryGetValue(actionKey, out action))
			{
				return action;
			}

			return null;
		}

		#endregion

		#region Private methods

		private IEnumerable<ActionNode> AllActions()
		{
			foreach (ActionNode action in m_Actions.Values)
			{
				yield return action;
			}

			foreach (ViewNode view in m_Views.Values)
			{
				foreach (ActionNode action in view.Actions.Values)
				{
					yield return action;
				}
			}
		}

		private static ViewNode ReadView(XmlElement element)
		{
			ViewNode view = new ViewNode(
				element.GetAttribute("key"),
				element.GetAttribute("scene"),
				ReadBool(element, "popup", false),
				element.GetAttribute("context"),
				ReadBool(element, "telemetry", true),
				element.GetAttribute("closedCallback"));

			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;

				if (childElement != null && childElement.Name == ACTION_ELEMENT)
				{
					ActionNode action = ReadAction(childElement);
					view.Actions[action.Key] = action;
				}
			}

			return view;
		}

		private static ActionNode ReadAction(XmlElement element)
		{
			ActionNode action = new ActionNode(element.GetAttribute("key"), element.GetAttribute("target"), element.GetAttribute("callback"));

			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;

				if (childElement != null && childElement.Name == PARAM_ELEMENT)
				{
					action.Parameters[childElement.GetAttribute("key")] = childElement.GetAttribute("value");
				}
			}

			return action;
		}

		private static bool ReadBool(XmlElement element, string attributeName, bool defaultValue)
		{
			bool value;

			if (element.HasAttribute(attributeName) && bool.TryParse(element.GetAttribute(attributeName), out value))
			{
				return value;
			}

			return defaultValue;
		}

		#endregion
	}
}
