/*
 * Holds one action record with an id, an action type and two free-form strings, all settable after
 * construction.
 */
using System;

namespace CalbeVo
{
    public class Action
    {
        public Action()
        {
            Type = CustomActionType.None;
        }

        /// <summary>
        /// Chains to the parameterless constructor, whose None default is then overwritten by the
        /// given type.
        /// </summary>
        public Action(int id, CustomActionType type, string optionalParameter, string constraints) : this()
        {
            this.Id = id;
            this.Type = type;
            this.OptionalParameter = optionalParameter;
            this.Constraints = constraints;
        }
        public int Id { get; set; }

        public CustomActionType Type { get; set; }

        public string OptionalParameter { get; set; }

        public string Constraints { get; set; }

    }
}
