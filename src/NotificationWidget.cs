using UnityEngine;
using UnityEngine.UI;

public class NotificationWidget : MonoBehaviour {

	public NotificationType notificationType;
	public Text notificationLabel;
	public Image notificationBG;
	public Image widget;

	private float dissappearTime;
	private bool isDissapearing;
	private float dissappearDuration = 0.5f;
	private float activeDuration = 2.0f;
	private Color transparentColor = new Color(1,1,1,0);
	

	public void Prepare (NotificationType newType, string text) {
		notificationType = newType;
		notificationLabel.text = text;
		notificationLabel.enabled = true;
		notificationBG.enabled = true;
		if (newType == NotificationType.OPPOSITE_DIRECTION){
		    dissappearTime = Time.time;
		} else {
			dissappearTime = Time.time + activeDuration;
		}
		isDissapearing = false;
		enabled = true;
		widget.color = Color.white;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (dissappearTime < Time.time) {
			isDissapearing = true;
			widget.color = Color.Lerp(Color.white,transparentColor,(Time.time - dissappearTime)/dissappearDuration);
		}

		if (isDissapearing && Time.time > dissappearTime + dissappearDuration) {
			InGameController.instance.disableNotification(this);
			isDissapearing = false;
			enabled = false;
		}
	}
}
