/*
 * Links a user to a software house through their numeric ids, with a guid and an optional
 * timestamp.
 */
using System;

namespace CalbeVo
{
    public class Developer
    {
        public Developer()
        {
        }

        public long Id { get; set; }
        public string Guid { get; set; }
        public DateTime? Timestamp { get; set; }
        public long UserId { get; set; }
        public long SoftwareHouseId { get; set; }
    }
}
