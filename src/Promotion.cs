/*
 * Describes one server-sent promotion. Display prices prefer the store's localized price, and the
 * promoted state is kept in DataController.
 */
using System;
using I2.Loc;

[Serializable]
public class Promotion
{
	public string id;
	public string imageURL;
	public int coins;
	public int tickets;
	public int duration;
	public string carModel;
	public bool noAD;
	public string SKU;
	public string oldSKU;
	public string price;
	public string oldPrice;
	public string marketURL;
	/// <summary>
	/// Falls back to the server price string when DataController returns no price for SKU.
	/// </summary>
	public string getPrice
	{
		get
		{
			if (DataController.instance.getPriceOf (SKU) != null)
			{
				return DataController.instance.getPriceOf (SKU);
			}
			else
			{
				return price;
			}
		}
	}
	public string getOldPrice
	{
		get
		{
			if (DataController.instance.getPriceOf (oldSKU) != null)
			{
				return DataController.instance.getPriceOf (oldSKU);
			}
			return oldPrice;
		}
	}
	/// <summary>
	/// Stored in DataController by id, so it survives when the settings are replaced.
	/// </summary>
	public bool isPromoted
	{
		get
		{
			return DataController.instance.isPromotionPromoted (id);
		}
		set
		{
			DataController.instance.setPromotionPromoted (id, value);
		}
	}
}
