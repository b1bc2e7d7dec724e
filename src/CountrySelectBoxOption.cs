/*
 * Passes a click on one country option to its owning select box; for cloned options,
 * CountrySelectBox.Init fills in the owner and code.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CountrySelectBoxOption : MonoBehaviour, IPointerClickHandler
{
    public CountrySelectBox parentSelectBox;
    public string value;

    public void OnPointerClick(PointerEventData data)
    {
        parentSelectBox.optionSelected(this);
    }
}
