using System;

namespace CalbeVo
{
    public class Role
    {
        public Role()
        {
        }

        /// <summary>
        /// Costruttore che inizializza i campi
        /// </summary>
        /// <param name="id"></param>
        /// <param name="guid"></param>
        /// <param name="description"></param>
        /// <param name="userType"></param>
        public Role(long id, string guid, string description, string userType)
        {
            Id = id;
            Guid = guid;
            Description = description;
            UserType = userType;
        }

        public long Id { get; set; }
        public string Guid { get; set; }
        public string Description { get; set; }
        public string UserType { get; set; }
    }
}
