// Stand-in declaration of Office's base dispatch interface, which the project's own Office
// declarations in src/Microsoft (IMsoContactCard, LanguageSettings) derive from. None of its members
// is called.
namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj { }
}
