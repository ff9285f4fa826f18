using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// Entity per restituire il risultato di una qualsiasi chiamata ws (o equivalente)
    /// </summary>
    public class WSResponse
    {
        public WSResponse()
        {
            // Both parts are created up front so a default reply never has null info objects.
            RequestAcceptedInfo = new RequestAccepted();
            RequestRefusedInfo = new RequestFailed();
        }

        /// <summary>
        /// The values passed in replace the ones made by this(), so passing null here leaves that
        /// part null.
        /// </summary>
        public WSResponse(bool isValid, RequestAccepted requestAcceptedInfo, RequestFailed requestRefusedInfo) : this()
        {
            IsValid = isValid;
            RequestAcceptedInfo = requestAcceptedInfo;
            RequestRefusedInfo = requestRefusedInfo;
        }

        /// <summary>
        /// Valore di risposta della validità del processo
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Informazioni del risultato di natura positiva          
        /// </summary>
        public RequestAccepted RequestAcceptedInfo { get; set; }

        /// <summary>
        /// Informazioni del risultato di natura negativa (eccezioni/refused-condition etc)          
        /// </summary>
        public RequestFailed RequestRefusedInfo { get; set; }
    }

    /// <summary>
    /// Informazioni del risultato di natura positiva
    /// </summary>
    public class RequestAccepted
    {
        /// <summary>
        /// Starts empty so callers can add results without a null check; an empty list still counts
        /// as a valid reply.
        /// </summary>
        public RequestAccepted()
        {
            ListData = new List<object>();
        }

        /// <summary>
        /// Dati, anche vuoti, di risposta della chiamata
        /// </summary>
        public List<object> ListData { get; set; }
    }

    /// <summary>
    /// Informazioni del risultato di natura negativa (eccezioni/refused-condition etc)
    /// </summary>
    public class RequestFailed
    {
        public RequestFailed()
        {
        }

        /// <summary>
        /// Campo in cui inserire il codice di errore se il processo non ha avuto esito positivo
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Messaggio di errore leggibile per debug
        /// </summary>
        public string Message { get; set; }
    }
}
