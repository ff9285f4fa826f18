/*
 * Groups app and custom value ids, a profiling flag and a list of dictionary values.
 */
using System.Collections.Generic;

namespace CalbeVo
{
    public class UpdateAppCustomValueRequest
    {
        public UpdateAppCustomValueRequest()
        {
            // Starts empty rather than null, so adding items needs no null check.
            DictionaryValues = new List<DictionaryAppCustomValues>();
        }

        public long CustomValueId { get; set; }
        public List<DictionaryAppCustomValues> DictionaryValues { get; set; }
        public long AppId { get; set; }
        public bool ProfilingEnabled { get; set; }
    }
}
