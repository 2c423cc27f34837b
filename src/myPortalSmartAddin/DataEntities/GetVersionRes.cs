/*
 * Value type that bundles five version-description strings. The constructor takes them in a
 * different order from the field declarations, and a default instance leaves every field null.
 */
namespace myPortalSmartAddin.DataEntities
{
    public struct GetVersionRes
    {
        private string _version;
        private string _variant;
        private string _application;
        private string _branding;
        private string _platformType;

        public GetVersionRes(string branding, string application, string platformType, string version,
            string variant)
        {
            _branding = branding;
            _application = application;
            _platformType = platformType;
            _version = version;
            _variant = variant;
        }
    }
}
