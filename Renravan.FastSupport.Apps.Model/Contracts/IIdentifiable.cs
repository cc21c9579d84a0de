/*
 * Lets an implementing type expose a settable string identifier.
 */
namespace Renravan.FastSupport.Apps.Model.Contracts
{
    public interface IIdentifiable
    {
        string Id { get; set; }
    }
}
