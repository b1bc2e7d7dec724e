/*
 * Shows a notification label and background, then fades the widget image to transparent white and
 * returns itself to InGameController. Prepare sets the text and the fade start time and re-enables
 * the component; Update fades over half a second, then calls disableNotification and disables
 * itself so Update stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationWidget : MonoBehaviour {

	public NotificationType notificationType;
	public Text notificationLabel;
	public Image notificationBG;
	public Image widget;

	private float disappearTime;
	private bool isDisappearing;
	private float disappearDuration = 0.5f;
	private float activeDuration = 2.0f;
	private Color transparentColor = new Color(1,1,1,0);
	

	public void Prepare (NotificationType newType, string text) {
		notificationType = newType;
		notificationLabel.text = text;
		notificationLabel.enabled = true;
		notificationBG.enabled = true;
		// OPPOSITE_DIRECTION notifications start fading at once instead of staying fully visible
		// for two seconds.
		if (newType == NotificationType.OPPOSITE_DIRECTION){
		    disappearTime = Time.time;
		} else {
			disappearTime = Time.time + activeDuration;
		}
		isDisappearing = false;
		enabled = true;
		widget.color = Color.white;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (disappearTime < Time.time) {
			isDisappearing = true;
			// A quarter second past disappearTime the fraction is 0.5, giving half alpha.
			widget.color = Color.Lerp(Color.white,transparentColor,(Time.time - disappearTime)/disappearDuration);
		}

		if (isDisappearing && Time.time > disappearTime + disappearDuration) {
			InGameController.instance.disableNotification(this);
			isDisappearing = false;
			enabled = false;
		}
	}
}
