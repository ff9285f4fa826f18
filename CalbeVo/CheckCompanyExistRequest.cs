namespace CalbeVo
{
    /// <summary>
    /// Request to check whether a company exists, looked up by its VAT number.
    /// </summary>
    public class CheckCompanyExistRequest
    {
        public CheckCompanyExistRequest()
        {
        }


        /// <summary>
        /// La ricerca avverrà sui Dipendenti presenti nell'apposita tabella per companyVAT
        /// </summary>
        public string CompanyVAT { get; set; }
    }
}
