/*
 * Lists gender values for analytics, with Undefined as the zero default.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
