/*
 * Flat holder of per-user values: the user guid and id, role and developer ids, IssuedAt as a
 * long, a login token, and source and environment strings.
 */
namespace CalbeVo
{
    public class UserClaims
    {
        public UserClaims()
        {
        }

        public string UserGuid { get; set; }
        public long IssuedAt { get; set; }
        public long RoleId { get; set; }
        public long UserId { get; set; }
        public long DeveloperId { get; set; }
        public string Source { get; set; }
        public string LoginToken { get; set; }
        public string Env { get; set; }
    }
}
