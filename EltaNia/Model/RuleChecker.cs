/*
 * Links a component to a list of Rule objects; the parameterless constructor sets an empty list so
 * ListRule starts non-null.
 */
using CalbeVo;
using System.Collections.Generic;

namespace EltaNia.Model
{
    public class RuleChecker
    {
        public RuleChecker()
        {
            ListRule = new List<Rule>();
        }

        /// <summary>
        /// Replaces that list with the argument itself, so a null argument makes ListRule null and
        /// later changes to the caller's list show here.
        /// </summary>
        public RuleChecker(object component, List<Rule> listRule) : this()
        {
            Component = component;
            ListRule = listRule;
        }

        public object Component { get; set; }
        public List<Rule> ListRule { get; set; }
    }
}
