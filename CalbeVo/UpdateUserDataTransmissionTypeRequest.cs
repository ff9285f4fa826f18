namespace CalbeVo
{
    /// <summary>
    /// Request to switch how the user's data is transmitted to them.
    /// </summary>
    public class UpdateUserDataTransmissionTypeRequest
    {
        public UpdateUserDataTransmissionTypeRequest()
        {
        }

        /// <summary>
        /// Ci sono 2 valori possibili: all'arrivo dell'sms o tramite TCP.
        /// </summary>
        public UserDataTransmissionType TransmissionType { get; set; }
    }
}
