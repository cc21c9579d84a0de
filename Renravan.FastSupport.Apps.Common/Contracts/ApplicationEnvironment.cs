/*
 * Lists the environments ConfigurationManager switches on; Whitelabel has no case there and falls
 * back to the demo settings.
 */
namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public enum ApplicationEnvironment
    {
        NotSet = 0,
        Demo = 1,
        Integration = 2,
        Production = 3,
        Whitelabel = 4,
    }
}
