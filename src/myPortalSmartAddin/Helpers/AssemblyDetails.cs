using System;
using System.Reflection;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// Company, product, title and file version from the add-in assembly's attributes. Reads no
    /// settings, because the settings provider asks for these values.
    /// </summary>
    internal static class AssemblyDetails
    {
        private static readonly Assembly AddinAssembly = typeof(AssemblyDetails).Assembly;

        public static string CompanyName
        {
            get { return GetAttribute<AssemblyCompanyAttribute>().Company; }
        }

        public static string ProductName
        {
            get { return GetAttribute<AssemblyProductAttribute>().Product; }
        }

        public static string ProductTitle
        {
            get { return GetAttribute<AssemblyTitleAttribute>().Title; }
        }

        public static string FileVersion
        {
            get { return GetAttribute<AssemblyFileVersionAttribute>().Version; }
        }

        private static T GetAttribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(AddinAssembly, typeof(T));
        }
    }
}
