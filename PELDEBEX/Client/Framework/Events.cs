/*
 * Keeps, per instance, a table from string key to an Event holding handlers, and lets callers add
 * or remove handlers, drop keys and raise them by key. The static methods work across modules:
 * each looks up a module name in the ModuleInfoCollection singleton, walks that module's instances
 * in index order and forwards the call to the first instance whose IsPrimary is set. They
 * therefore rely on ModuleInfoCollection.Init having run, and they go through the IModule methods
 * of that instance rather than through any Events object directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using log4net;

namespace PELDEBEX.Client.Framework
{
    public class Events
    {
        #region Fields

        private readonly IDictionary<string, Event> m_supportedEvents;
        private static readonly ILog m_logger = LogManager.GetLogger(
                                                    MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constructor

        public Events()
        {
            this.m_supportedEvents = new Dictionary<string, Event>();
        }
        #endregion

        #region Static methods
        /// <summary>
        /// If no instance is primary, nothing is added and no error is reported; the two
        /// RemoveSupportedEvent overloads below behave the same way.
        /// </summary>
        public static void AddSupportedEvent(string moduleName,
                                             string key,
                                             EventModuleHandler handler)
        {
            ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];
            for (int i = 0; i < moduleInfo.NumItems; i++)
            {
                IModule containerItem = moduleInfo[i];
                if (containerItem.IsPrimary)
                {
                    containerItem.AddSupportedEvent(key, handler);
                    return;
                }
            }
        }

        public static void RemoveSupportedEvent(string moduleName,
                                                string key,
                                                EventModuleHandler handler)
        {
            ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];
            for (int i = 0; i < moduleInfo.NumItems; i++)
            {
                IModule containerItem = moduleInfo[i];
                if (containerItem.IsPrimary)
                {
                    containerItem.RemoveSupportedEvent(key, handler);
                    return;
                }
            }
        }

        public static void RemoveSupportedEvent(string moduleName,
                                                string key)
        {
            ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];
            for (int i = 0; i < moduleInfo.NumItems; i++)
            {
                IModule containerItem = moduleInfo[i];
                if (containerItem.IsPrimary)
                {
                    containerItem.RemoveSupportedEvent(key);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false when the module has no primary instance, even if a non-primary instance
        /// supports the key, and only the first primary instance is asked.
        /// </summary>
        public static bool IsEventSupported(string moduleName,
                                            string key)
        {
            ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];
            for (int i = 0; i < moduleInfo.NumItems; i++)
            {
                IModule containerItem = moduleInfo[i];
                if (containerItem.IsPrimary)
                {
                    return containerItem.IsEventSupported(key);
                }
            }
            return false;
        }

        /// <summary>
        /// With ifOnlyPrimary true, only the first primary instance is raised and the loop stops
        /// there; with false, every instance is raised in index order and IsPrimary is ignored. For
        /// items A (not primary), B (primary), C: true raises B only, false raises A, B and C.
        /// </summary>
        public static void RaiseSupportedEvent(string moduleName,
                                            string key,
                                            bool ifOnlyPrimary,
                                            object sender,
                                            EventArgs e)
        {
            ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];
            for (int i = 0; i < moduleInfo.NumItems; i++)
            {
                IModule containerItem = moduleInfo[i];
                if (ifOnlyPrimary && containerItem.IsPrimary)
                {
                    containerItem.RaiseSupportedEvent(key, sender, e);
                    return;
                }
                else if (!ifOnlyPrimary)
                {
                    containerItem.RaiseSupportedEvent(key, sender, e);
                }
            }
        }

        /// <summary>
        /// Shorthand that raises on the first primary instance only.
        /// </summary>
        public static void RaiseSupportedEvent(string moduleName,
                                            string key,
                                            object sender,
                                            EventArgs e)
        {
            RaiseSupportedEvent(moduleName, key, true, sender, e);
        }
        #endregion

        #region Supported Event

        /// <summary>
        /// The first handler for a key creates its Event entry, so IsEventSupported turns true at
        /// the first add; later handlers for the same key join that entry.
        /// </summary>
        public void AddSupportedEvent(string key,
                                              EventModuleHandler handler)
        {
            Event supportedEvent;

            if (!this.m_supportedEvents.ContainsKey(key))
            {
                supportedEvent = new Event();
                this.m_supportedEvents.Add(key, supportedEvent);
            }
            else
                supportedEvent = this.m_supportedEvents[key];

            supportedEvent.AddHandler(handler);
        }

        /// <summary>
        /// The key stays registered after its last handler is removed, so IsEventSupported keeps
        /// returning true until RemoveSupportedEvent(key) or ClearSupportedEvents runs. An unknown
        /// key is ignored.
        /// </summary>
        public void RemoveSupportedEvent(string key,
                                             EventModuleHandler handler)
        {
            if (this.m_supportedEvents.ContainsKey(key))
            {
                Event supportedEvent = this.m_supportedEvents[key];
                supportedEvent.RemoveHandler(handler);
            }
        }

        /// <summary>
        /// Clears the entry's handlers before dropping the key, so the Event object no longer
        /// references them.
        /// </summary>
        public void RemoveSupportedEvent(string key)
        {
            if (this.m_supportedEvents.ContainsKey(key))
            {
                Event supportedEvent = this.m_supportedEvents[key];
                supportedEvent.Clear();
                this.m_supportedEvents.Remove(key);
            }
        }

        /// <summary>
        /// Clears every entry before emptying the table; BaseClass.Dispose calls this while
        /// disposing a module.
        /// </summary>
        public void ClearSupportedEvents()
        {
            foreach (Event supportedEvent in this.m_supportedEvents.Values)
                supportedEvent.Clear();

            this.m_supportedEvents.Clear();
        }

        public bool IsEventSupported(string key)
        {
            return this.m_supportedEvents.ContainsKey(key);
        }

        /// <summary>
        /// An unknown key returns silently. Any exception from the lookup or from Invoke is logged
        /// instead of thrown to the caller, so code raising an event is not interrupted by a
        /// failing handler. A null key makes ContainsKey throw ArgumentNullException, which is
        /// caught and logged the same way.
        /// </summary>
        public void RaiseSupportedEvent(string key,
                                            object sender,
                                            EventArgs e)
        {
            try
            {
                if (!IsEventSupported(key))
                    return;

                Event supportedEvent = this.m_supportedEvents[key];
                supportedEvent.Invoke(key, sender, e);
            }
            catch (Exception exc)
            {
                m_logger.Error("Failed to raise supported event!",
                                 exc);
            }
        }
        #endregion
    }
}
