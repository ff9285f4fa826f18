// Stand-in for the Xam.Plugin.HtmlLabel package: a label whose text is HTML (news bodies, the GDPR
// link). No HTML is rendered here; the label shows its text as it is given.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
