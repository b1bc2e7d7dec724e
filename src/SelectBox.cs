/*
 * A drop-down of string options, the string twin of CountrySelectBox. Clicking the box opens or
 * closes its list, rebuilt from options as clones of the hidden template item (a Button with a
 * "label" Text). Picking an option, or calling setValue, shows it on the label and fires
 * eventListener only when the value changes; a value that is not an option changes nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectBox : MonoBehaviour, IPointerClickHandler
{
	[Serializable]
	public class SelectBoxEvent : UnityEvent<string>
	{
	}

	public List<string> options = new List<string>();
	[HideInInspector]
	public string value;
	public SelectBoxEvent eventListener = new SelectBoxEvent();

	private Text label;
	private GameObject list;
	private GameObject listItem;
	private bool isOpen;

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (label != null)
		{
			return;
		}
		label = GetChild.Text(gameObject, "label");
		list = GetChild.Object(gameObject, "list");
		listItem = GetChild.Object(list, "item");
		listItem.SetActive(false);
		list.SetActive(false);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (isOpen)
		{
			close();
			return;
		}
		foreach (Transform child in list.transform)
		{
			if (child.gameObject != listItem)
				Destroy(child.gameObject);
		}
		foreach (string option in options)
		{
			GameObject newOption = Instantiate(listItem);
			newOption.transform.SetParent(list.transform, false);
			GetChild.Text(newOption, "label").text = option;
			newOption.GetComponent<Button>().onClick.AddListener(() => setValue(option));
			newOption.SetActive(true);
		}
		isOpen = true;
		list.SetActive(true);
	}

	public void setValue(string newValue)
	{
		Init();
		if (isOpen)
		{
			close();
		}
		if (newValue == value || !options.Contains(newValue))
		{
			return;
		}
		value = newValue;
		label.text = newValue;
		eventListener.Invoke(newValue);
	}

	public void close()
	{
		isOpen = false;
		list.SetActive(false);
	}
}
