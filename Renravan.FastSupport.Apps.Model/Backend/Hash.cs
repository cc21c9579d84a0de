/*
 * A key and its value, stored as a SQLite row keyed by Key.
 */
using Newtonsoft.Json;
using SQLite;

namespace Renravan.FastSupport.Apps.Model.Backend
{
    public class Hash
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
