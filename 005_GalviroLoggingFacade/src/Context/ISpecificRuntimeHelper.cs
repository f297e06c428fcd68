namespace Galviro.Logging.Facade.Context
{

    /// <summary>
    /// Interface for client specific context implementation
    /// </summary>
    /// <remarks>It is a low level support class and should only be used by the
    /// OperationContextExtensions class! Use of class elsewhere may cause havoc
    /// since inteded usage is to propagate some info between asynchronous calls.</remarks>
    public interface ISpecificRuntimeHelper
    {
        /// <summary>
        /// Get context specific OriginalCaller property
        /// </summary>
        /// <returns>OriginalCaller</returns>
        string GetOriginalCaller();

        /// <summary>
        /// Get context specific ClientIdentity property
        /// </summary>
        /// <returns>ClientIdentity</returns>
        string GetClientIdentity();

        /// <summary>
        /// Get context specific ExtRefId property
        /// </summary>
        /// <returns>ExtRefId</returns>
        string GetExtRefId();
    }

}
