/*
 * Lists content formats, including Undefined and NONE, and three helpfulness states.
 */
namespace Renravan.FastSupport.Apps.Model
{
    public enum MimeType
    {
        TEXT,
        PDF,
        PNG,
        Undefined,
        NONE
    }
    
    public enum Helpful
    {
        unkown,
        helpful,
        nothelpful,
    }
}
