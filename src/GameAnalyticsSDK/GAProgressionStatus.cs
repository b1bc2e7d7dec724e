/*
 * Lists progression event statuses, Start, Complete or Fail, with Undefined at zero.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
    		Undefined,
    		Start,
    		Complete,
    		Fail
    }
}
