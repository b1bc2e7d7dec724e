/*
 * Holds the serialized gold and ticket pack lists and looks packs up by identifier. When
 * DataController has a price for a matched pack, the lookup writes that price into the pack's
 * price string in place. Later reads of the same list object therefore show the updated price.
 * StoreItem is a separate record with a numeric price and a currency code.
 */
using System.Collections.Generic;

[System.Serializable]
public class StoreData
{
    public List<GoldPackData> goldPacks;

    public List<TicketPackData> ticketPacks;

    /// <summary>
    /// Matches gold packs on sku and returns the first match, or null. Asking for an unknown id
    /// leaves every pack unchanged.
    /// </summary>
    public GoldPackData getGoldPackWithID(string id)
    {
        GoldPackData goldPackData = null;
        if (goldPacks.Exists((GoldPackData i) => i.sku == id))
        {
            goldPackData = goldPacks.Find((GoldPackData i) => i.sku == id);
            if (DataController.instance.getPriceOf(goldPackData.sku) != null)
            {
                goldPackData.price = DataController.instance.getPriceOf(goldPackData.sku);
            }
        }
        return goldPackData;
    }

    public TicketPackData getTicketPackWithID(string id)
    {
        TicketPackData ticketPackData = null;
        // Ticket packs match on id, and that same id is the key used for the price lookup.
        if (ticketPacks.Exists((TicketPackData i) => i.id == id))
        {
            ticketPackData = ticketPacks.Find((TicketPackData i) => i.id == id);
            if (DataController.instance.getPriceOf(ticketPackData.id) != null)
            {
                ticketPackData.price = DataController.instance.getPriceOf(ticketPackData.id);
            }
        }
        return ticketPackData;
    }
}

public class StoreItem
{
    public string name;

    public string sku;

    public double price;

    public string currencyCode;
}

[System.Serializable]
public class GoldPackData
{
    public string sku;

    public int golds;

    public int discount;

    public int vipPoint;

    public string price;

    public bool adFree;
}

[System.Serializable]
public class TicketPackData
{
    public string id;

    public int ticket;

    public int discount;

    public int vipPoint;

    public string price;

    public bool adFree;
}
