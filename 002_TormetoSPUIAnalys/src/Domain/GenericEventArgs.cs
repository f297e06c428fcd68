/*
 * Carries one value of any type as the payload of an event.
 */
using System;

namespace Tormeto.SP.UI.Analys.Domain
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T obj)
        {
            Item = obj;
        }

        public T Item { get; set; }
    }
}
