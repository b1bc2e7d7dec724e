/*
 * Builds a country dropdown from ApplicationController.instance.countries, cloning a hidden
 * template item for each entry and giving every clone a back-reference to this box. Clicking the
 * box lifts its list and backdrop onto the nearest Canvas ancestor so they draw above siblings.
 * Picking an option, or calling setValue, updates the label and flag and fires eventListener with
 * the country code. A contents helper keeps the list height capped at maxHeight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CountrySelectBox : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class CountrySelectBoxEvent : UnityEvent<string>
    {

    }

    public float maxHeight;
    [HideInInspector]
    public string value;


    private CountrySelectBoxOption currentOption;
    private GameObject listItem;
    private Text label;
    private Image flag;
    private RectTransform bg;
    private GameObject list;
    private RectTransform listContents;
    private bool isOpen;


    private List<CountrySelectBoxOption> selectBoxOptions = new List<CountrySelectBoxOption>();

    public CountrySelectBoxEvent eventListener;

    /// <summary>
    /// Builds the options on wake; setValue may call Init earlier, and the guard makes the second
    /// call a no-op.
    /// </summary>
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // label is assigned only here, so a non-null label means the options are already built.
        if (label != null)
        {
            return;
        }

        label = GetChild.Text(this.gameObject, "label");
        flag = GetChild.Image(this.gameObject, "flag");
        bg = GetChild.RectTransform(this.gameObject, "bg");
        list = GetChild.Object(this.gameObject, "list");
        listContents = GetChild.RectTransform(list, "mask", "contents");
        // The template item is looked up from contents and hidden; each clone is activated after
        // it is filled in.
        listItem = GetChild.Object(listContents.gameObject, "item");
        listItem.SetActive(false);
        foreach (CountryData countryData in ApplicationController.instance.countries)
        {
            GameObject newCountryOption = Instantiate(listItem);
            newCountryOption.transform.SetParent(listContents, false);
            GetChild.Text(newCountryOption, "label").text = countryData.name;
            GetChild.Image(newCountryOption, "flag").sprite = countryData.flag;
            newCountryOption.GetComponent<CountrySelectBoxOption>().parentSelectBox = this;
            newCountryOption.GetComponent<CountrySelectBoxOption>().value = countryData.code;
            if (countryData.code == value)
            {
                currentOption = newCountryOption.GetComponent<CountrySelectBoxOption>();
            }
            newCountryOption.SetActive(true);
            selectBoxOptions.Add(newCountryOption.GetComponent<CountrySelectBoxOption>());
        }
        list.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        if (isOpen)
        {
            close();
        }
        else
        {
            //move bg above highest parent
            bg.SetParent(findCanvasParent(), true);
            bg.anchorMin = new Vector2(0, 0);
            bg.anchorMax = new Vector2(1, 1);
            bg.offsetMin = new Vector2(0, 0);
            bg.offsetMax = new Vector2(1, 1);

            list.GetComponent<RectTransform>().SetParent(findCanvasParent(), true);

            isOpen = true;
            list.SetActive(true);
            bg.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the list's height to the smaller of its content height and maxHeight; content 900 with
    /// a max of 400 gives 400. The guard covers calls that arrive before Init has found the parts.
    /// </summary>
    public void resizeContents()
    {
        if (list != null && list.GetComponent<RectTransform>() != null && listContents != null)
        {
            list.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(listContents.rect.height, maxHeight));
        }
    }

    /// <summary>
    /// Starts from this object's parent and climbs until a parent has a Canvas, so the box must sit
    /// under a Canvas.
    /// </summary>
    private Transform findCanvasParent()
    {
        Transform parent = this.transform;
        Canvas canvas = null;
        do
        {
            parent = parent.parent;
            canvas = parent.GetComponent<Canvas>();
        } while (canvas == null);
        return parent;
    }

    /// <summary>
    /// Builds options first if needed, then selects the first option with that code; an unknown
    /// code changes nothing.
    /// </summary>
    public void setValue(string newValue)
    {
        Init();
        for (int i = 0; i < selectBoxOptions.Count; i++)
        {
            if (selectBoxOptions[i].value == newValue)
            {
                optionSelected(selectBoxOptions[i]);
                return;
            }
        }
    }
    /// <summary>
    /// Closes the list, ignores a repeat of the current code so no event fires, then updates label,
    /// flag and value. The event fires before currentOption is updated.
    /// </summary>
    public void optionSelected(CountrySelectBoxOption selectedOption)
    {
        if (isOpen)
        {
            close();
        }
        if (currentOption != null && currentOption.value == selectedOption.value)
        {
            return;
        }

        value = selectedOption.value;
        CountryData selectedCountryData = getCountryDataFromCode(selectedOption.value);
        label.text = selectedCountryData.name;
        flag.sprite = selectedCountryData.flag;
        eventListener.Invoke(selectedOption.value);
        currentOption = selectedOption;
    }

    /// <summary>
    /// Linear scan by code, returning null when no country matches; options are built from the same
    /// list, so their codes are found.
    /// </summary>
    private CountryData getCountryDataFromCode(string code)
    {
        foreach (CountryData countryData in ApplicationController.instance.countries)
        {
            if (countryData.code == code)
            {
                return countryData;
            }
        }
        return null;
    }

    public void close()
    {
        isOpen = false;
        list.SetActive(false);
        bg.gameObject.SetActive(false);
    }
}
/// <summary>
/// Serializable so Unity can store country entries with their name, code and flag sprite.
/// </summary>
[Serializable]
public class CountryData
{
    public string name;
    public string code;
    public Sprite flag;
}
