namespace Galviro.SharePoint.Core.Configuration
{
    /// <summary>
    /// Where ConfigManager keeps a value: for the whole farm, or for one web application.
    /// </summary>
    public enum Level
    {
        Farm,
        WebApp
    }
}
