namespace CalbeVo
{
    /// <summary>
    /// One validation rule checked on a control's value.
    /// </summary>
    public class Rule
    {
        public Rule()
        {
        }

        /// <summary>
        /// Stores the values as given; ContentOperation keeps whatever object is passed.
        /// </summary>
        public Rule(long id, TypeRule operatorCheck, string validationMessage, object contentOperation)
        {
            this.Id = id;
            this.OperatorCheck = operatorCheck;
            this.ValidationMessage = validationMessage;
            this.ContentOperation = contentOperation;
        }

        public long Id { get; set; }
        /// <summary>
        /// Operatore RegularExpression da utilizzare per la regola
        /// </summary>
        public TypeRule OperatorCheck { get; set; }
        /// <summary>
        /// Validation message mostrato all'utente se una data regola non è verificata
        /// </summary>
        public string ValidationMessage { get; set; }
        /// <summary>
        /// Tutto ciò di cui ho bisogno all'interno del parser per fare il check
        /// </summary>
        public object ContentOperation { get; set; }
    }
}
