/*
 * Links a component of any type to a regex pattern and a message; the pattern is kept as text and
 * is neither compiled nor validated here.
 */
namespace EltaNia.Model
{
    public class RegexChecker
    {
        public RegexChecker()
        {
        }

        public RegexChecker(object component, string regex, string regexMessage)
        {
            Component = component;
            Regex = regex;
            RegexMessage = regexMessage;
        }

        public object Component { get; set; }
        public string Regex { get; set; }
        public string RegexMessage { get; set; }
    }
}
