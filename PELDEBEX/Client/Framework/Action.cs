/*
 * Describes a UI action as an abstract base that holds an optional control object, fixed at
 * construction, and a settable key, while subclasses supply the Visible, Enabled and IsDown state.
 * CommandAction is a concrete subclass whose three state properties always read false.
 */
using System;

using log4net;

namespace PELDEBEX.Client.Framework
{
    public abstract class Action
    {
        #region Fields

        private readonly object m_control;
        private object m_key;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the control null, so subclasses built this way get null from Control.
        /// </summary>
        protected Action()
        {
            this.m_control = null;
        }

        protected Action(object control)
        {
            this.m_control = control;
        }
        #endregion

        #region Properties
        protected object Control
        {
            get { return m_control; }
        }

        protected internal Object Key
        {
            get { return m_key; }
            set { m_key = value; }
        }
        #endregion



        #region Abstract Props
        public abstract bool Visible { get; set; }

        public abstract bool Enabled { get; set; }

        public abstract bool IsDown { get; set; }
        #endregion
    }

    public class CommandAction : Action
    {
        #region Constructor

        public CommandAction()
        {
        }
        #endregion

        #region override

        /// <summary>
        /// Always reads false and discards assigned values; Enabled and IsDown below behave the
        /// same way.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool Enabled
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool IsDown
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        #endregion
    }
}
