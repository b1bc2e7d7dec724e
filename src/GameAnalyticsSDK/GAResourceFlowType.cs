/*
 * Gives the direction of a resource flow, Source or Sink, with Undefined at zero.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
}
