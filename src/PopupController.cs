/*
 * Shows one shared modal popup with a title, a message and buttons taken from a fixed pool.
 * display clears the previous popup at once, then shows the new one at the end of the frame with a
 * sound. addButton moves a pooled button into use and wires its click, and hide returns every
 * active button to the pool. Because the clearing is immediate, buttons can be added right after
 * display in the same call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupController : MonoBehaviour {

    public GameObject container;

    public Text titleLabel;
    public Text messageLabel;

    public Sprite yellowSprite;
    public Sprite graySprite;

    public List<PopupButton> usableButtons;
    public List<PopupButton> activeButtons;

    private static PopupController _instance;
    public static PopupController instance {
        get {

            if (_instance == null) {
                _instance = FindObjectOfType<PopupController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Stays false between a display call and the end of that frame, because the container is only
    /// activated inside the coroutine.
    /// </summary>
    public static bool isOpen {
        get {

            return instance.container.activeSelf;
        }
    }

    void Awake () {

        _instance = this;
	}

    public IEnumerator displayDelayed(string title, string message) {

        yield return new WaitForEndOfFrame();

        instance.container.SetActive(true);

        instance.titleLabel.text = title;
        instance.messageLabel.text = message;

        MenuSoundController.instance.playFromPool(AudioType.UI_POPUP);
    }

    public static void display(string title, string message) {

        // Runs synchronously, so buttons added right after this call are not cleared by it.
        hide();

        instance.StartCoroutine(instance.displayDelayed(title, message));
	}

	public static void hide() {

        instance.container.SetActive(false);

        // Listeners are removed before pooling so a reused button doesn't also fire an earlier
        // popup's action.
        foreach (PopupButton button in instance.activeButtons) {

            button.buttonSprite.GetComponent<Button>().onClick.RemoveAllListeners();
            button.gameObject.SetActive(false);
            instance.usableButtons.Add(button);
        }

        instance.activeButtons.Clear();
    }

    public void buttonCloseClicked() {

        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        hide();
    }

    public static void addButton(string text, UnityAction buttonDelegate = null, bool primary = true) {

        // Needs at least one pooled button; with an empty usableButtons this index throws.
        PopupButton button = instance.usableButtons[0];

        instance.usableButtons.Remove(button);
        instance.activeButtons.Add(button);

        button.buttonLabel.text = text;
        button.gameObject.SetActive(true);
        button.gameObject.transform.SetAsLastSibling();

        button.buttonSprite.GetComponent<Button>().onClick.AddListener(delegate {

            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

            // The popup is hidden before the caller's action runs, so an action that opens a new
            // popup isn't closed by this click.
            hide();

            if (buttonDelegate != null) buttonDelegate();
        });

        if (primary) {

            button.buttonSprite.color = GameColors.popupButtonPrimary;

        } else {

            button.buttonSprite.color = GameColors.popupButtonSecondary;
        }
    }
}

[System.Serializable]
public class PopupButton {

    public delegate void ButtonDelegate();

    public GameObject gameObject;

    public Image buttonSprite;
    public Text buttonLabel;

    public ButtonDelegate buttonDelegate;
}
