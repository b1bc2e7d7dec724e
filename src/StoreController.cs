/*
 * Runs the in-game store panel: opening and closing it, switching between coin, ticket, free-offer
 * and VIP tabs, filling pack labels from store data, and granting coins for free offers the player
 * completes. display refreshes every label and the offer list before turning on the requested
 * tab's toggle, and hide may keep the panel open with a free-coins prompt. The offers list is
 * rebuilt from synced data whenever prices, offers or the login profile change. It is shared by
 * the tab code, the login handler and the resume handler, which credit offers the player started
 * earlier. Static events and a lazily found singleton let other code reach the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using I2.Loc;

/// <summary>
/// Inspector binding between a store SKU and the UI objects of one coin pack; the container is the
/// button object matched on click.
/// </summary>
[System.Serializable]
public class CoinPack
{
    public string sku;
    public GameObject container;
    public Text coinsLabel;
    public Text priceLabel;
    public Text vipPointLabel;
}

/// <summary>
/// Same binding for a ticket pack, with an extra label that is written only when the pack has a
/// discount.
/// </summary>
[System.Serializable]
public class TicketPack
{
    public string sku;
    public GameObject container;
    public Text ticketsLabel;
    public Text priceLabel;
    public Text vipPointLabel;
    public Text discountLabel;
}

public class StoreController : MonoBehaviour
{
    public GameObject container;
    public GameObject coinsTabGO;
    public GameObject freeTabGO;
    public GameObject ticketsTabGO;
    public GameObject vipTabGO;
    public GameObject noOffersLeftGO;

    public Toggle coinsToggle;
    public Toggle freeToggle;
    public Toggle ticketsToggle;
    public Toggle vipToggle;

    //VIP
    public RectTransform vipSelected;
    public RectTransform vipBarBg;
    public RectTransform vipBarFg;
    public RectTransform vipBarTick;
    public Text vipPoint;
    public Image vipLevel1Bg;
    public Image vipLevel2Bg;
    public Image vipLevel3Bg;
    public Image vipLevel4Bg;
    public Image vipLevel5Bg;
    public Text vipLevel1Point;
    public Text vipLevel2Point;
    public Text vipLevel3Point;
    public Text vipLevel4Point;
    public Text vipLevel5Point;
    public Text vipComment;    

    public GameObject freeOfferPrefab;
    public Transform freeOffersContainer;

    public CoinPack[] coinPacks;
    public TicketPack[] ticketPacks;

    /// <summary>
    /// Bonus values shown in the VIP comment, indexed by player VIP level; index 0 is not read
    /// because the lookup happens only for levels above 0, and levels must stay within 0..5. For
    /// level 3 the comment shows 10.
    /// </summary>
    private int[] vipGains = new int[]{0,5,10,20,30,40};

    public static event ticketPurchasedDelegate ticketPurchased;
    public static event premiumCasePurchasedDelegate premiumCasePurchased;
    public static event customModePurchasedDelegate customModePurchased;

    /// <summary>
    /// Real time at which the app was last paused; stays 0 until the first pause, which keeps the
    /// resume check from crediting offers before any pause was recorded.
    /// </summary>
    float timePaused;
    /// <summary>
    /// Offer views currently shown in the free tab; null until the first rebuild, so readers call
    /// updateOffers when they find it null.
    /// </summary>
    List<FreeOffer> offers = null;

    public static event offersChangedHandler offersChanged;

    /// <summary>
    /// True while the store panel's container is active; goes through the singleton, so it needs a
    /// StoreController in the scene.
    /// </summary>
    public static bool isOpen
    {
        get
        {
            return instance.container.activeSelf;
        }
    }

    /// <summary>
    /// Cached instance; set in Awake or, when read before that, found by a scene search.
    /// </summary>
    static StoreController _instance = null;

    public static StoreController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<StoreController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Claims the singleton slot so later lookups skip the scene search; a second StoreController's
    /// Awake would replace it.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Opens the store on the tab for the given type: Gold, Cases and BlackMarket map to the coins,
    /// tickets and VIP toggles, and any other value maps to the free toggle. If a case is spinning
    /// and busy, the call returns without opening; otherwise the case screen is left first. Prices
    /// and offers are refreshed before the toggle changes, so the tab shows current data.
    /// </summary>
    public void display(StoreTypes type = StoreTypes.Gold)
    {

        if (CaseController.isSpinning)
        {

            //Can't leave now! You havent spinned yet.
            if (CaseController.instance.isBusy)
            {             
                return;
            }


            CaseController.instance.buttonBackClicked();
        }


        container.SetActive(true);

        updateAllPrices();
        if (type == StoreTypes.Gold)
        {
            coinsToggle.isOn = true;
        }
        else if (type == StoreTypes.Cases)
        {
            ticketsToggle.isOn = true;
        }
        else if (type == StoreTypes.BlackMarket)
        {
            vipToggle.isOn = true;
        } else {
            freeToggle.isOn = true;
        }
    }

    /// <summary>
    /// Refreshes coin and ticket pack labels, rebuilds the offer list and redraws the VIP panel; it
    /// is also subscribed to the prices-changed event.
    /// </summary>
    void updateAllPrices()
    {
        updateCoinPackLabels();
        updateTicketPackLabels();
        updateOffers();
        UpdateVipPanel();
    }

    /// <summary>
    /// Rebuilds the offer views from scratch. Every existing child of the offers container is
    /// destroyed, then one view is created per uncompleted offer of the five handled types; other
    /// types are skipped. With no views, the "no offers left" object is shown. Subscribers are
    /// notified at the end, even when nothing changed.
    /// </summary>
    void updateOffers()
    {
        offers = new List<FreeOffer>();
        int count = freeOffersContainer.transform.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(freeOffersContainer.transform.GetChild(i).gameObject);
        }

        foreach (var item in ApplicationController.instance.syncedData.freeOffers)
        {

            switch (item.offerType)
            {

                case FreeOfferType.FBLIKE:
                case FreeOfferType.SIGNIN:
                case FreeOfferType.RATE:
                case FreeOfferType.APP:
                case FreeOfferType.TWITTER:
                    if (!item.offerCompleted)
                        offers.Add(FreeOffer.create(freeOfferPrefab, item));
                    break;
            }

        }

        if (offers.Count > 0)
        {
            noOffersLeftGO.SetActive(false);
            foreach (FreeOffer offer in offers)
            {
                // Parented with worldPositionStays false so each view keeps its prefab-relative
                // layout under the container.
                offer.container.transform.SetParent(freeOffersContainer, false);
            }
        }
        else
        {
            noOffersLeftGO.SetActive(true);
        }

        if (offersChanged != null)
            offersChanged();
    }

    /// <summary>
    /// Returns the first shown offer of the given type, building the list on first use. Completed
    /// offers are never in the list, so a finished offer yields null.
    /// </summary>
    public FreeOffer getOfferWithType(FreeOfferType offerType)
    {
        if (offers == null)
            updateOffers();

        return offers.FirstOrDefault(offer => offer.offerData.offerType == offerType);
    }

    /// <summary>
    /// Coin reward of the shown offer of this type, or 0 when no such offer is listed, for example
    /// after it was completed.
    /// </summary>
    public int getCoinsForOfferType(FreeOfferType offerType)
    {
        FreeOffer offer = getOfferWithType(offerType);
        if (offer != null)
        {
            return offer.offerData.coins;
        }
        else
        {
            return 0;
        } 
    }

    /// <summary>
    /// Handles a profile change: once logged in, credits the sign-in offer a single time. If the
    /// offer is missing, the list is rebuilt and searched again. The congratulations popup appears
    /// only when the player had started the offer from the free tab while logged out. Coins are
    /// added only while the offer is not yet completed, and the final rebuild drops it from the
    /// list.
    /// </summary>
    void updateGoogleProfile()
    {
        if (ApplicationController.isLoggedIn)
        {

            FreeOffer offer = getOfferWithType(FreeOfferType.SIGNIN);
            if (offer == null)
            {
                updateOffers();
                offer = getOfferWithType(FreeOfferType.SIGNIN);
            }

            if (offer != null && !DataController.instance.offerSigninCompleted)
            {


                if (offer.offerData.offerStarted)
                {

                    offer.offerData.offerStarted = false;
                    PopupController.display(LocalizationManager.GetTranslation("congratulations"), 
                        LocalizationManager.GetTranslation("coinsadded"));
                    PopupController.addButton(LocalizationManager.GetTranslation("ok"));
                }

                if (!offer.offerData.offerCompleted)
                {
                    DataController.instance.addCoins(offer.offerData.coins, CoinTransactionType.FREEOFFER);
                    offer.offerData.offerCompleted = true;
                }

                updateOffers();
            }
        }


    }

    /// <summary>
    /// Shows the coins tab directly by calling its handler, without changing any toggle.
    /// </summary>
    public void addVipPoint()
    {
        tabCoinsClicked(true);
    }

    /// <summary>
    /// Redraws the VIP tab from DataController: current points, the five level thresholds
    /// (vipLevelPoints needs at least five entries), and a progress bar whose width is the
    /// background width times getVipProgress. With a 400-wide background and progress 0.25, the bar
    /// is 100 wide. For levels 1 to 5 the matching level background is tinted and the selector and
    /// tick move onto it; any other level leaves all backgrounds white and hides both.
    /// </summary>
    private void UpdateVipPanel()
    {
        
        //VIP Point
        vipPoint.text = DataController.instance.vipPoint.ToString();
        
        //Barriers
        vipLevel1Point.text = DataController.instance.vipLevelPoints[0].ToString();
        vipLevel2Point.text = DataController.instance.vipLevelPoints[1].ToString();
        vipLevel3Point.text = DataController.instance.vipLevelPoints[2].ToString();
        vipLevel4Point.text = DataController.instance.vipLevelPoints[3].ToString();
        vipLevel5Point.text = DataController.instance.vipLevelPoints[4].ToString();

        //Progress Bar
        vipBarFg.sizeDelta = new Vector2(vipBarBg.sizeDelta.x*DataController.instance.getVipProgress(), vipBarBg.sizeDelta.y);
        // Both markers are enabled here first, so a level that earlier hid them shows them again;
        // only the non-VIP branch hides them.
        vipSelected.gameObject.SetActive(true);
        vipBarTick.gameObject.SetActive(true);

        //If you are in session the colors and positions
        if (DataController.instance.playerVipLevel == 5)
        {
            
            vipLevel1Bg.color = Color.white;
            vipLevel2Bg.color = Color.white;
            vipLevel3Bg.color = Color.white;
            vipLevel4Bg.color = Color.white;
            vipLevel5Bg.color = GameColors.vipBgColor;

            vipSelected.anchoredPosition = vipLevel5Bg.rectTransform.anchoredPosition;
            vipBarTick.anchoredPosition = vipLevel5Bg.rectTransform.anchoredPosition;

        }
        else if (DataController.instance.playerVipLevel == 4)
        {
            
            vipLevel1Bg.color = Color.white;
            vipLevel2Bg.color = Color.white;
            vipLevel3Bg.color = Color.white;
            vipLevel4Bg.color = GameColors.vipBgColor;
            vipLevel5Bg.color = Color.white;

            vipSelected.anchoredPosition = vipLevel4Bg.rectTransform.anchoredPosition;
            vipBarTick.anchoredPosition = vipLevel4Bg.rectTransform.anchoredPosition;
        }
        else if (DataController.instance.playerVipLevel == 3)
        {
            vipLevel1Bg.color = Color.white;
            vipLevel2Bg.color = Color.white;
            vipLevel3Bg.color = GameColors.vipBgColor;
            vipLevel4Bg.color = Color.white;
            vipLevel5Bg.color = Color.white;

            vipSelected.anchoredPosition = vipLevel3Bg.rectTransform.anchoredPosition;
            vipBarTick.anchoredPosition = vipLevel3Bg.rectTransform.anchoredPosition;
        }
        else if (DataController.instance.playerVipLevel == 2)
        {
            vipLevel1Bg.color = Color.white;
            vipLevel2Bg.color = GameColors.vipBgColor;
            vipLevel3Bg.color = Color.white;
            vipLevel4Bg.color = Color.white;
            vipLevel5Bg.color = Color.white;

            vipSelected.anchoredPosition = vipLevel2Bg.rectTransform.anchoredPosition;
            vipBarTick.anchoredPosition = vipLevel2Bg.rectTransform.anchoredPosition;
        }
        else if (DataController.instance.playerVipLevel == 1)
        {
            vipLevel1Bg.color = GameColors.vipBgColor;
            vipLevel2Bg.color = Color.white;
            vipLevel3Bg.color = Color.white;
            vipLevel4Bg.color = Color.white;
            vipLevel5Bg.color = Color.white;

            vipSelected.anchoredPosition = vipLevel1Bg.rectTransform.anchoredPosition;
            vipBarTick.anchoredPosition = vipLevel1Bg.rectTransform.anchoredPosition;
        }
        else
        {
            //Not in VIP
            vipLevel1Bg.color = Color.white;
            vipLevel2Bg.color = Color.white;
            vipLevel3Bg.color = Color.white;
            vipLevel4Bg.color = Color.white;
            vipLevel5Bg.color = Color.white;

            vipSelected.gameObject.SetActive(false);
            vipBarTick.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the store unless a free-coins prompt intervenes. Without force, the prompt appears
    /// when the coins tab is open, no SKU has been purchased and the last free-store visit is more
    /// than 172800 timestamp units old; the panel then stays open. Forced closes skip the prompt
    /// and the click sound. Closing also resets Time.timeScale to 1.
    /// </summary>
    public void hide(bool force = false)
    {
        if (!force && coinsTabGO.activeSelf && DataController.instance.purchasedSKUS.Equals(string.Empty) && DataController.instance.lastFreeStoreVisitTime < Utilities.currentTimeStamp - 172800)
        {

            PopupController.display(LocalizationManager.GetTranslation("freecoins"), LocalizationManager.GetTranslation("wouldyoulikefreecoins"));
            PopupController.addButton(LocalizationManager.GetTranslation("no"), delegate
            {
                // Recording the visit before calling hide again makes the age test fail, so the
                // second call closes the panel instead of prompting again.
                DataController.instance.lastFreeStoreVisitTime = Utilities.currentTimeStamp;
                hide();
            }, false);
            // Choosing yes switches to the free tab, which also records the visit time, so the
            // prompt does not repeat on the next close.
            PopupController.addButton(LocalizationManager.GetTranslation("yes"), () => tabFreeClicked(true));

            return;

        }

        if (!force)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        }

        container.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Event subscriptions are paired with removals in OnDisable so the static events do not call
    /// into a disabled store.
    /// </summary>
    void OnEnable()
    {
        ApplicationController.profileChanged += updateGoogleProfile;
        ApplicationController.pricesChanged += updateAllPrices;
        SyncedData.offersChanged += updateOffers;
    }

    void OnDisable()
    {
        ApplicationController.profileChanged -= updateGoogleProfile;
        ApplicationController.pricesChanged -= updateAllPrices;
        SyncedData.offersChanged -= updateOffers;
    }

    public void displayFacebookPage()
    {
        StartCoroutine(displayFacebookPageCoroutine());

    }

    public void displayTwitterPage()
    {

        StartCoroutine(displayTwitterPageCoroutine());
    }


    /// <summary>
    /// Tries the Twitter app link first, then opens the web page if the app did not take over. The
    /// one-second wait, which uses scaled time, is compared against real time. If the game was
    /// suspended for 3 seconds or more while the app was open, the fallback is skipped; if the wait
    /// ends in about 1 second, the game never left, so the web page opens.
    /// </summary>
    IEnumerator displayTwitterPageCoroutine()
    {
        Application.OpenURL("twitter://user?screen_name=garnodormobi");
        float currentTime = Time.realtimeSinceStartup;

        yield return  new WaitForSeconds(1f);        

        float passedTime = Time.realtimeSinceStartup - currentTime;
        if (passedTime < 3.0f)
        {
            Application.OpenURL("https://twitter.com/garnodormobi");
        }

    }

    /// <summary>
    /// Same app-then-web fallback for the Facebook page, with the same 3-second real-time
    /// threshold.
    /// </summary>
    IEnumerator displayFacebookPageCoroutine()
    {
        Application.OpenURL("fb://page/1393733054048896");
        float currentTime = Time.realtimeSinceStartup;

        yield return new WaitForSeconds(1f);        

        float passedTime = Time.realtimeSinceStartup - currentTime;
        if (passedTime < 3.0f)
        {
            Application.OpenURL("https://www.facebook.com/racingfever2");
        }

    }



    /// <summary>
    /// On pause, stores the real time. On resume after more than 5 real seconds away, each started
    /// Twitter, Facebook or rate offer is completed, its coins are added once and a thank-you popup
    /// is shown for it. Sign-in and app offers are not credited here. The list is rebuilt on every
    /// resume, dropping newly completed offers; for example, paused at 100 s and resumed at 103 s
    /// credits nothing.
    /// </summary>
    void OnApplicationPause(bool isClosed)
    {
        if (isClosed)
        {

            timePaused = Time.realtimeSinceStartup;
        }
        else
        {

            if ((timePaused > 0) && (Time.realtimeSinceStartup - timePaused > 5))
            {
                if (offers == null)
                    updateOffers();

                foreach (FreeOffer offer in offers)
                {
                    if (offer.offerData.offerStarted)
                    {

                        switch (offer.offerData.offerType)
                        {

                            case FreeOfferType.TWITTER:
                            case FreeOfferType.FBLIKE:
                            case FreeOfferType.RATE:
                                {
                                    offer.offerData.offerStarted = false;
                                    offer.offerData.offerCompleted = true;
                                    DataController.instance.addCoins(offer.offerData.coins, CoinTransactionType.FREEOFFER);
                                    PopupController.display(LocalizationManager.GetTranslation("thankyou"), 
                                        LocalizationManager.GetTranslation("coinsadded"));
                                    PopupController.addButton(LocalizationManager.GetTranslation("ok"));
                                }
                                break;
                        }

                    }
                }
            }

            updateOffers();

        }
    }


    /// <summary>
    /// Handles a coin pack button: plays the click, then shows a warning and stops if the store
    /// inventory is not ready. Otherwise it looks up the pack and its store data and shows the
    /// loading overlay. The button must be one of the coinPacks containers, since an unmatched
    /// object gives a null pack.
    /// </summary>
    public void buttonCoinPackClicked(GameObject buttonGO)
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        if (!ApplicationController.instance.checkIfInventoryReady())
        {
            PopupController.display(LocalizationManager.GetTranslation("warning"), 
                LocalizationManager.GetTranslation("payment_notready"));
            PopupController.addButton(LocalizationManager.GetTranslation("ok"));
            return;
        }

        CoinPack pack = getCoinPackByGameObject(buttonGO);
        GoldPackData data = ApplicationController.instance.storedata.getGoldPackWithID(pack.sku);

        LoadingController.instance.display();
    }

    /// <summary>
    /// Linear search by reference on the container objects; returns null when none matches.
    /// </summary>
    CoinPack getCoinPackByGameObject(GameObject go)
    {
        for (int i = 0; i < coinPacks.Length; i++)
        {
            if (coinPacks[i].container == go)
            {
                return coinPacks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fills each coin pack from store data; every SKU must exist there. N0 adds group separators
    /// with no decimals, so 12500 shows as 12,500 under an English culture, and 5 VIP points show
    /// as +5.
    /// </summary>
    void updateCoinPackLabels()
    {
        foreach (CoinPack pack in coinPacks)
        {
            GoldPackData data = ApplicationController.instance.storedata.getGoldPackWithID(pack.sku);

            pack.coinsLabel.text = data.golds.ToString("N0");
            pack.priceLabel.text = data.price;
            pack.vipPointLabel.text = "+" + data.vipPoint;
        }
    }

    /// <summary>
    /// Toggle handler for the coins tab; only a true state acts, so the event from a toggle turning
    /// off changes nothing. It shows the coins tab, hides the other three, highlights the coins
    /// label and shows a VIP comment. For VIP levels above 0, the level's vipGains value replaces
    /// {0}; otherwise a plain invitation text is used.
    /// </summary>
    public void tabCoinsClicked(bool state)
    {
        
        if (state)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

            coinsTabGO.SetActive(true);
            freeTabGO.SetActive(false);
            ticketsTabGO.SetActive(false);
            vipTabGO.SetActive(false);
            clearToggleColors();
            GetChild.Text(coinsToggle.gameObject, "label").color = GameColors.coinColor;
            vipComment.gameObject.SetActive(true);
            if (DataController.instance.playerVipLevel > 0)
            {
                vipComment.text = LocalizationManager.GetTranslation("storevipgaincomment").Replace("{0}", vipGains[DataController.instance.playerVipLevel].ToString());
            }else{
                vipComment.text = LocalizationManager.GetTranslation("storevipcomment");
            }
        }

    }

    /// <summary>
    /// Shows the free-offers tab and hides the VIP comment; it also stamps the free-store visit
    /// time, which resets the free-coins prompt in hide.
    /// </summary>
    public void tabFreeClicked(bool state)
    {
        if (state)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

            freeTabGO.SetActive(true);
            coinsTabGO.SetActive(false);
            ticketsTabGO.SetActive(false);
            vipTabGO.SetActive(false);

            clearToggleColors();
            vipComment.gameObject.SetActive(false);
            GetChild.Text(freeToggle.gameObject, "label").color = GameColors.coinColor;
            DataController.instance.lastFreeStoreVisitTime = Utilities.currentTimeStamp;
        }

    }

    /// <summary>
    /// Same as the coins tab but for tickets, with its own localized gain text.
    /// </summary>
    public void tabTicketsClicked(bool state)
    {

        if (state)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
            ticketsTabGO.SetActive(true);
            coinsTabGO.SetActive(false);
            freeTabGO.SetActive(false);
            vipTabGO.SetActive(false);

            clearToggleColors();
            GetChild.Text(ticketsToggle.gameObject, "label").color = GameColors.coinColor;
            vipComment.gameObject.SetActive(true);
            if (DataController.instance.playerVipLevel > 0)
            {
                vipComment.text = LocalizationManager.GetTranslation("storevipgaincomment2").Replace("{0}", vipGains[DataController.instance.playerVipLevel].ToString());
            }
            else
            {
                vipComment.text = LocalizationManager.GetTranslation("storevipcomment");
            }
        }

    }

    /// <summary>
    /// Shows the VIP tab and hides the VIP comment; no label is highlighted, since
    /// clearToggleColors covers only the other three toggles.
    /// </summary>
    public void tabVipClicked(bool state)
    {
        
        if (state)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
            vipTabGO.SetActive(true);
            ticketsTabGO.SetActive(false);
            coinsTabGO.SetActive(false);
            freeTabGO.SetActive(false);

            clearToggleColors();
            vipComment.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Resets the coins, tickets and free toggle labels to white before a handler highlights one;
    /// the VIP toggle label is not changed.
    /// </summary>
    void clearToggleColors()
    {
        GetChild.Text(coinsToggle.gameObject, "label").color = Color.white;
        GetChild.Text(ticketsToggle.gameObject, "label").color = Color.white;
        GetChild.Text(freeToggle.gameObject, "label").color = Color.white;
    }

    /// <summary>
    /// Starts or credits an offer by type. Sign-in pays at once when logged in; otherwise it is
    /// marked started and paid later by the profile handler. Facebook, Twitter and rate offers are
    /// marked started before leaving the game, so the resume handler pays them. An app offer opens
    /// its link and rebuilds the list only on the first click; later clicks do nothing.
    /// </summary>
    public void buttonOfferClicked(FreeOffer offer)
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        switch (offer.offerData.offerType)
        {

            case FreeOfferType.SIGNIN:
                if (ApplicationController.isLoggedIn)
                {
                    offer.offerData.offerStarted = false;
                    PopupController.display(LocalizationManager.GetTranslation("congratulations"), 
                        LocalizationManager.GetTranslation("coinsadded"));
                    PopupController.addButton(LocalizationManager.GetTranslation("ok"));
                    DataController.instance.addCoins(offer.offerData.coins, CoinTransactionType.FREEOFFER);
                    offer.offerData.offerCompleted = true;
                    updateOffers();
                }
                else
                {
                    offer.offerData.offerStarted = true;
                }

                break;

            case FreeOfferType.FBLIKE:
                offer.offerData.offerStarted = true;
                displayFacebookPage();
                break;

            case FreeOfferType.TWITTER:
                offer.offerData.offerStarted = true;
                displayTwitterPage();
                break;

            case FreeOfferType.RATE:
                offer.offerData.offerStarted = true;
                Application.OpenURL("market://details?id=mobi.garnodor.racingfever2");

                break;

            case FreeOfferType.APP:
                if (offer.offerData.offerStarted)
                {
                }
                else
                {
                    offer.offerData.offerStarted = true;
                    Application.OpenURL(offer.offerData.appLink);
                    updateOffers();
                }
                break;
        }
    }

    /// <summary>
    /// Ticket pack counterpart of the coin pack handler: same readiness guard, lookup by container
    /// and loading overlay.
    /// </summary>
    public void buttonTicketPackClicked(GameObject buttonGO)
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        if (!ApplicationController.instance.checkIfInventoryReady())
        {
            PopupController.display(LocalizationManager.GetTranslation("warning"), 
                LocalizationManager.GetTranslation("payment_notready"));
            PopupController.addButton(LocalizationManager.GetTranslation("ok"));
            return;
        }

        TicketPack pack = getTicketPackByGameObject(buttonGO);
        TicketPackData data = ApplicationController.instance.storedata.getTicketPackWithID(pack.sku);

        LoadingController.instance.display();
    }

    /// <summary>
    /// Same reference search over ticketPacks; returns null when none matches.
    /// </summary>
    TicketPack getTicketPackByGameObject(GameObject go)
    {
        for (int i = 0; i < ticketPacks.Length; i++)
        {
            if (ticketPacks[i].container == go)
            {
                return ticketPacks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fills each ticket pack; the price comes from DataController.getPriceOf when it returns
    /// non-null, otherwise from store data. The discount label is written only for a positive
    /// discount; for example, 20 replaces {0} in the localized text.
    /// </summary>
    void updateTicketPackLabels()
    {
        foreach (TicketPack pack in ticketPacks)
        {
            TicketPackData data = ApplicationController.instance.storedata.getTicketPackWithID(pack.sku);

            pack.ticketsLabel.text = data.ticket.ToString("N0");
            pack.priceLabel.text = DataController.instance.getPriceOf(pack.sku) ?? data.price;;
            pack.vipPointLabel.text = "+" + data.vipPoint;
            if (data.discount > 0)
            {
                pack.discountLabel.text = LocalizationManager.GetTranslation("discount").Replace("{0}", data.discount.ToString());
            }
        }
    }

    /// <summary>
    /// Same readiness guard as the pack handlers, then shows the loading overlay.
    /// </summary>
    public void buyPremiumCase()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);


        if (!ApplicationController.instance.checkIfInventoryReady())
        {
            PopupController.display(LocalizationManager.GetTranslation("warning"), 
                LocalizationManager.GetTranslation("payment_notready"));
            PopupController.addButton(LocalizationManager.GetTranslation("ok"));
            return;
        }

        LoadingController.instance.display();
    }

    /// <summary>
    /// Parameterless delegate types for the store's static events.
    /// </summary>
    public delegate void ticketPurchasedDelegate();

    public delegate void premiumCasePurchasedDelegate();

    public delegate void customModePurchasedDelegate();

    public delegate void offersChangedHandler();


}
