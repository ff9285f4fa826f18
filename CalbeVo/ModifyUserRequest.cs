/*
 * Groups a user guid with name, surname, numeric role id and external code, all settable and
 * unchecked.
 */
namespace CalbeVo
{
    public class ModifyUserRequest
    {
        public ModifyUserRequest()
        {
        }

        public string UserGuid { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public long RoleId { get; set; }
        public string ExternalCode { get; set; }
    }
}
