/*
 * Watches the list contents and, whenever its rect size changes, has the owning CountrySelectBox
 * refit the list height; parentSelectBox must be assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CountrySelectBoxContents : UIBehaviour
{
    public CountrySelectBox parentSelectBox;

    protected override void OnRectTransformDimensionsChange()
    {
        parentSelectBox.resizeContents();
    }
}
