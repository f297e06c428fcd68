namespace Galviro.Logging.Facade.Config
{
    /// <summary>
    /// Names must match the endpoint names in the configuration file exactly.
    /// </summary>
    public static class EndpointConfiguration
    {
        // Endpoint config name for wshttpbinding_no_security
        public const string WsHttpBinding_No_Security = "wshttpbinding_no_security";

        // Endpoint config name for wshttpbinding_transportwithmessagecredentialusername
        public const string WsHttpBinding_TransportWithMessageCredentialUserName = "wshttpbinding_transportwithmessagecredentialusername";
    }
}
