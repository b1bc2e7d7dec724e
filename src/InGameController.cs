/*
 * Redraws the HUD each frame from GameController's static state and keeps the toast widgets in a
 * pool. Awake puts every widget in the free list, ShowNotification takes the first free one, and
 * disableNotification returns it. The opposite-direction toast keeps one widget, which each frame
 * refreshes with the current oncoming-side time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The race HUD: speed, score or distance left, race position and time, and the toasts for near
/// passes and for driving on the oncoming side, taken from a pool of NotificationWidgets that hand
/// themselves back through disableNotification when they have faded.
/// </summary>
public class InGameController : MonoBehaviour
{
	public NotificationWidget[] notifications;
	public Text speedText;
	public Text scoreText;
	public Text positionText;
	public Text timeText;

	private List<NotificationWidget> freeNotifications;
	/// <summary>
	/// Holds the opposite-direction toast's widget so later frames update it instead of taking new
	/// ones.
	/// </summary>
	private NotificationWidget oppositeNotification;

	private static InGameController _instance;
	public static InGameController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<InGameController>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		freeNotifications = new List<NotificationWidget>();
		foreach (NotificationWidget widget in notifications)
		{
			widget.enabled = false;
			disableNotification(widget);
		}
	}

	public void ShowNotification(NotificationType type, string text)
	{
		// Other toasts always take a fresh widget. When none is free they are dropped.
		NotificationWidget widget = type == NotificationType.OPPOSITE_DIRECTION ? oppositeNotification : null;
		if (widget == null)
		{
			if (freeNotifications.Count == 0)
			{
				return;
			}
			widget = freeNotifications[0];
			freeNotifications.RemoveAt(0);
		}
		if (type == NotificationType.OPPOSITE_DIRECTION)
		{
			oppositeNotification = widget;
		}
		widget.Prepare(type, text);
	}

	public void disableNotification(NotificationWidget widget)
	{
		widget.notificationLabel.enabled = false;
		widget.notificationBG.enabled = false;
		if (widget == oppositeNotification)
		{
			oppositeNotification = null;
		}
		freeNotifications.Add(widget);
	}

	void Update()
	{
		CarController car = GameController.carController;
		RaceData race = GameController.race;
		// The speed is shown as is in km/h, or converted with kmToMilFactor.
		speedText.text = Mathf.RoundToInt(car.currentSpeed * (DataController.instance.speedUnitKMH ? 1f : GameConstants.kmToMilFactor)).ToString();
		if (race == null)
		{
			scoreText.text = ((int)GameController.selfScore).ToString("N0");
			positionText.text = "x" + GameController.multiplier;
		}
		else
		{
			// Metres left, never below zero.
			scoreText.text = Mathf.Max(0, race.distance - car.getDistance() * 1000).ToString("N0");
			// The position is shown out of the racers plus the player: 2nd of three racers reads
			// "2/4".
			positionText.text = GameController.instance.Position() + "/" + (GameController.racerControllers.Length + 1);
		}
		// A timed race counts down to zero; every other run counts up.
		float time = race != null && race.raceMode == RaceMode.Timed ? Mathf.Max(0, race.time - GameController.gameTime) : GameController.gameTime;
		timeText.text = time.ToString("0.0");

		if (GameController.gameStatus == GameStatus.INGAME && GameController.currentOppositeLaneDuration > 0)
		{
			ShowNotification(NotificationType.OPPOSITE_DIRECTION, GameController.currentOppositeLaneDuration.ToString("0.0"));
		}
	}
}
