// Stand-in host adapter: the stand-in Outlook's objects are managed objects, not COM objects, and
// System.Runtime.InteropServices.Marshal.ReleaseComObject throws for those. The add-in's code finds this
// class before the imported one, so it releases real COM objects and leaves the stand-in's alone.
namespace myPortalSmartAddin
{
    internal static class Marshal
    {
        public static int ReleaseComObject(object o)
        {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }
    }
}
