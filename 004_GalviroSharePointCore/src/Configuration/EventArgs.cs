using System;

namespace Galviro.SharePoint.Core.Configuration
{
    /// <summary>
    /// Provides structured EventArgs which has a single associated value
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so handlers cannot replace Value; a reference-type value
        /// can still be changed through it.
        /// </summary>
        private T m_value;

        /// <summary>
        /// Initializes a new EventArgs with an associated value
        /// </summary>
        /// <param name="value">The value to associate with event args</param>
        public EventArgs(T value)
        {
            m_value = value;
        }

        /// <summary>
        /// The value associated with the event arguments
        /// </summary>
        public T Value
        {
            get
            {
                return m_value;
            }
        }
    }
}
