using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// A conditional style rule applied to a set of UI objects.
    /// </summary>
    public class RegularExpression
    {
        public RegularExpression()
        {
        }

        /// <summary>
        /// Keeps the given Objects list by reference; it does not copy it.
        /// </summary>
        public RegularExpression(long id, string styleid, List<BaseUIObject> objects, TypeExpression type, object result)
        {
            this.Id = id;
            this.StyleIdToRefer = styleid;
            this.Type = type;
            this.Objects = objects;
            this.Result = result;
        }

        /// <summary>
        /// Lists are checked in the order they were inserted.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Riferimento alle classi css o id (#xxxx, .xxx). Verificati in ordine di inserimento
        /// </summary>
        public string StyleIdToRefer { get; set; }
        /// <summary>
        /// Rappresenta la lista degli oggetti ui che devono avere la regola 
        /// </summary>
        public List<BaseUIObject> Objects { get; set; }
        /// <summary>
        /// Tipo di espressione da valutare
        /// </summary>
        public TypeExpression Type { get; set; }
        /// <summary>
        /// Indica il valore di output da mostrare
        /// </summary>
        public object Result { get; set; }
    }
}
