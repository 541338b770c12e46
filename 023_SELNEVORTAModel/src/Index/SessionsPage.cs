/*
 * JsonRequired makes Newtonsoft deserialization throw if Sessions is missing or null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELNEVO.RTA.Model.Index
{
    public class SessionsPage
    {
        [JsonRequired]
        public IList<Session> Sessions { get; set; }
    }
}
