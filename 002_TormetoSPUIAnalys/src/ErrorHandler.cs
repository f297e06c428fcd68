/*
 * Routes exceptions to subscribers: callers pass an exception to HandleError on the shared
 * instance, which raises OnError, and ClearError raises OnResetError with a null payload.
 */
using System;
using Tormeto.SP.UI.Analys.Domain;

namespace Tormeto.SP.UI.Analys
{
    public class ErrorHandler
    {
        private static ErrorHandler instance;

        public static ErrorHandler Instance
        {
            get
            {
                if (instance == null)
                    instance = new ErrorHandler();

                return instance;
            }
        }

        /// <summary>
        /// The empty delegate initializer lets both events be raised without a null check, even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler<GenericEventArgs<Exception>> OnError = delegate { };
        public event EventHandler<GenericEventArgs<object>> OnResetError = delegate { };
        public void HandleError(Exception ex)
        {
            OnError(this, new GenericEventArgs<Exception>(ex));
        }

        public void ClearError()
        {
            OnResetError(this, new GenericEventArgs<object>(null));
        }
    }
}
