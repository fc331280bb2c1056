/*
 * Forwards timed-event starts and ends directly to FlurryTracking.Instance, passing the event name
 * and the optional parameter dictionary unchanged. It reports its name as SERVICE_NAME and takes
 * no action on user properties.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Telemetry;

namespace TelraTia.Telemetry.Services
{
    public class FlurryTelemetryService : TelemetryService
    {
        public const string SERVICE_NAME = "Flurry";
        private const string DEBUG_TAG = "FLURRY_TELEMETRY_SERVICE";
        public FlurryTelemetryService() : base()
        {
        }
        public override string Name
        {
            get
            {
                return SERVICE_NAME;
            }
        }
        /// <summary>
        /// Skips the base setup whenever m_IsInitialized is already true.
        /// </summary>
        public override void Initialize(string saveManagerKey)
        {
            if(m_IsInitialized == true)
            {
                return ;
            }
            base.Initialize(saveManagerKey);
        }
        /// <summary>
        /// Forwards without checking m_IsInitialized or m_IsEnabled, unlike the service that keeps
        /// its own timed-event manager.
        /// </summary>
        public override void StartTimedEvent(string eventName, Dictionary<string, string> parameters = null)
        {
            FlurryTracking.Instance.StartTimedEvent(eventName, parameters);
        }
        public override void EndTimedEvent(string eventName, Dictionary<string, string> parameters = null)
        {
            FlurryTracking.Instance.EndTimedEvent(eventName, parameters);
        }
        public override void RemoveUserProperty(string key)
        {
            // Does not support.
        }
        public override void SetUserProperty(string key, string value)
        {
        }
        public override void UpdateUserProperties()
        {
        }
    }
}
