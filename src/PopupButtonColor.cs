/*
 * Lists the two colours, gray and yellow, that popup buttons can use.
 */
using UnityEngine;
using UnityEngine.UI;


public enum PopupButtonColor
{
    GRAY,
    YELLOW
}
