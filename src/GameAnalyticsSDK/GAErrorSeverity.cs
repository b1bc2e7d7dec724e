/*
 * Lists analytics error severity levels from Debug to Critical, with Undefined first.
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined, 
        Debug, 
        Info, 
        Warning, 
        Error, 
        Critical
    }
}
