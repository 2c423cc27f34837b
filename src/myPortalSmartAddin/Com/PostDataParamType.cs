/*
 * Names two kinds of post data parameter: a field or a file.
 */
namespace myPortalSmartAddin.Com
{
    public enum PostDataParamType { Field, File }
}
