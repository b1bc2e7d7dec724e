/*
 * One free offer in the store's free tab, built from a server-sent FreeOfferData. A tap hands the
 * offer to StoreController.buttonOfferClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class FreeOffer : MonoBehaviour
{
	public GameObject container;
	public FreeOfferData offerData;
	public Text titleLabel;
	public Text coinsLabel;
	public Button button;

	public static FreeOffer create(GameObject prefab, FreeOfferData data)
	{
		FreeOffer offer = Instantiate(prefab).GetComponent<FreeOffer>();
		offer.offerData = data;
		offer.titleLabel.text = data.offerType == FreeOfferType.APP ? data.appName : LocalizationManager.GetTranslation("offer_" + data.offerType.ToString().ToLower());
		offer.coinsLabel.text = "+" + data.coins.ToString("N0");
		offer.button.onClick.AddListener(() => StoreController.instance.buttonOfferClicked(offer));
		return offer;
	}
}
