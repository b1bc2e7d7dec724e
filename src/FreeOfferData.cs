/*
 * Describes one server-sent free offer and routes its started and completed state by offerType.
 * Most types use flags shared across all instances or stored in DataController, while APP offers
 * are tracked per appPackage.
 */
using System;
using UnityEngine;

[Serializable]
public class FreeOfferData
{
	/// <summary>
	/// Selects which backing state offerStarted and offerCompleted read and write.
	/// </summary>
	public FreeOfferType offerType;
	public int coins;
	public double revenue;
	public string appName;
	public string appPackage;
	public string appLink;
	public string appIcon;
	/// <summary>
	/// These are static, so every offer of the same type shares one started flag, and this class
	/// holds them only in memory.
	/// </summary>
	private static bool offerSigninStarted;
	private static bool offerFacebookStarted;
	private static bool offerTwitterStarted;
	private static bool offerRateStarted;
	private static bool offerMailStarted;

	/// <summary>
	/// Unknown types read as false, and writes to them are ignored.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool offerStarted
	{
		get
		{
			switch (offerType)
			{
			case FreeOfferType.SIGNIN:
				return offerSigninStarted;
			case FreeOfferType.FBLIKE:
				return offerFacebookStarted;
			case FreeOfferType.TWITTER:
				return offerTwitterStarted;
			case FreeOfferType.RATE:
				return offerRateStarted;
			case FreeOfferType.MAIL:
				return offerMailStarted;
			case FreeOfferType.APP:
				// APP offers are keyed by package, so two APP offers with different packages are
				// tracked separately.
				return DataController.instance.isOfferAppStarted(appPackage);
			default:
				return false;
			}
		}
		set
		{
			switch (offerType)
			{
			case FreeOfferType.SIGNIN:
				offerSigninStarted = value;
				break;
			case FreeOfferType.FBLIKE:
				offerFacebookStarted = value;
				break;
			case FreeOfferType.TWITTER:
				offerTwitterStarted = value;
				break;
			case FreeOfferType.RATE:
				offerRateStarted = value;
				break;
			case FreeOfferType.MAIL:
				offerMailStarted = value;
				break;
			case FreeOfferType.APP:
				DataController.instance.setOfferAppStarted(appPackage, value);
				break;
			default:
				break;
			}
		}
	}
	/// <summary>
	/// Completion state lives in DataController, unlike the started state of the non-APP types.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool offerCompleted
	{
		get
		{
			switch (offerType)
			{
			case FreeOfferType.SIGNIN:
				return DataController.instance.offerSigninCompleted;
			case FreeOfferType.FBLIKE:
				return DataController.instance.offerFacebookCompleted;
			case FreeOfferType.TWITTER:
				return DataController.instance.offerTwitterCompleted;
			case FreeOfferType.RATE:
				return DataController.instance.offerRateCompleted;
			case FreeOfferType.MAIL:
				return DataController.instance.offerMailCompleted;
			case FreeOfferType.APP:
				return DataController.instance.isOfferAppCompleted(appPackage);
			default:
				return false;
			}
		}
		set
		{
			switch (offerType)
			{
			case FreeOfferType.SIGNIN:
				DataController.instance.offerSigninCompleted = value;
				break;
			case FreeOfferType.FBLIKE:
				DataController.instance.offerFacebookCompleted = value;
				break;
			case FreeOfferType.TWITTER:
				DataController.instance.offerTwitterCompleted = value;
				break;
			case FreeOfferType.RATE:
				DataController.instance.offerRateCompleted = value;
				break;
			case FreeOfferType.MAIL:
				DataController.instance.offerMailCompleted = value;
				break;
			case FreeOfferType.APP:
				DataController.instance.setOfferAppCompleted(appPackage);
				break;
			default:
				break;
			}
		}
	}
}
