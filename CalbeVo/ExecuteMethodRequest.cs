namespace CalbeVo
{
    /// <summary>
    /// Request to run a remote method from an app's custom DLL.
    /// </summary>
    public class ExecuteMethodRequest
    {
        public ExecuteMethodRequest()
        {
        }

        /// <summary>
        /// Input is passed as given; its shape depends on the method named by UID.
        /// </summary>
        public ExecuteMethodRequest(string appGuid, string uID, object input)
        {
            this.AppGuid = appGuid;
            this.UID = uID;
            this.Input = input;
        }

        /// <summary>
        /// Contiene info se user fortemente profilato
        /// </summary>
        public string AppGuid { get; set; }
        /// <summary>
        /// Univoco del metodo remoto
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// L'input è dinamico, a seconda del metodo richiamato nella DLL ci sarà un input diverso
        /// </summary>
        public object Input { get; set; }
    }
}
