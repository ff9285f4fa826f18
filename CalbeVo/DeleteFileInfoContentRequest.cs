namespace CalbeVo
{
    /// <summary>
    /// Request to delete one file attached to a content item.
    /// </summary>
    public class DeleteFileInfoContentRequest
    {
        public DeleteFileInfoContentRequest()
        {

        }


        public string AppGuid { get; set; }

        public string ContentGuid { get; set; }

        /// <summary>
        /// immagine, audio o video
        /// E' l'estensione del file
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Location of the file to remove, paired with the app and content guids above.
        /// </summary>
        public string Uri { get; set; }
    }
}
