using System.Runtime.Serialization;
using Renravan.FastSupport.Apps.Model.TapioResponseModel;
using SQLite;
using Newtonsoft.Json;
using Renravan.FastSupport.Apps.Model.Contracts;

namespace Renravan.FastSupport.Apps.Model
{
    /// <summary>
    /// KnownType lists the concrete subclasses for DataContract serialization of ModelBase-typed
    /// values. A new subclass must be added here.
    /// </summary>
    [KnownType(typeof(Machine))]
    [KnownType(typeof(Attachment))]
    [KnownType(typeof(Error))]
    [KnownType(typeof(Event))]
    [KnownType(typeof(Registration))]
    [KnownType(typeof(Rule))]
    [KnownType(typeof(Solution))]
    [KnownType(typeof(EventSolution))]
    [KnownType(typeof(Subsciptions))]
    [KnownType(typeof(AssignedMachine))]
    public abstract class ModelBase : IIdentifiable
    {
        /// <summary>
        /// The string Id is the SQLite primary key of every subclass that does not hide it with its
        /// own Id (Event and Solution are keyed by theirs), so rows need a unique non-null Id.
        /// </summary>
        [SQLite.PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
