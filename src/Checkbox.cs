/*
 * Draws an ON/OFF switch: a click flips isChecked, which slides the knob 44 units left or right,
 * shows or hides the active graphic, updates the label and fires eventListener with the new state.
 * OnValidate together with ExecuteInEditMode keeps the visuals in step with inspector edits in the
 * editor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Checkbox : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Serializable UnityEvent&lt;bool&gt; subclass so listeners can be wired in the inspector.
    /// </summary>
    [Serializable]
    public class CheckBoxEvent : UnityEvent<bool>
    {
    }

    public RectTransform toggleTransform;
    public RectTransform activeTransform;
    public Text toggleLabel;
    [SerializeField]
    private bool _isChecked;
    [Header("On Checked (Bool)")]
    public CheckBoxEvent eventListener;

    public bool isChecked
    {
        get
        {
            return _isChecked;
        }
        // Acts only on a real change, so setting the same value again fires no event. Edits made
        // through the serialized field in OnValidate bypass this setter and fire nothing.
        set
        {
            if (_isChecked != value)
            {
                _isChecked = value;
                updateTogglePosition();
                eventListener.Invoke(value);
            }
        }
    }

    private void OnValidate()
    {
        updateTogglePosition();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isChecked = !isChecked;
    }

    private void updateTogglePosition()
    {
        // Without a knob, nothing visual is updated, including the label and active graphic.
        if (toggleTransform == null)
        {
            return;
        }
        if (isChecked)
        {
            toggleTransform.localPosition = new Vector2(44, -2);
        }
        else
        {
            toggleTransform.localPosition = new Vector2(-44, -2);
        }
        if (activeTransform != null)
        {
            activeTransform.gameObject.SetActive(isChecked);
        }
        if (toggleLabel != null)
        {
            toggleLabel.text = isChecked ? "ON" : "OFF";
        }
    }
}
