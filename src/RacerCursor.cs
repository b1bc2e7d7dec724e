/*
 * Serializable per-racer record holding a racer's UI cursor and label references, its car
 * controller, and its finish time, position, elimination and race-ended state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RacerCursor{

	public int id;
	[NonSerialized] public string name;
	public RacerLabels label;
	public CanvasGroup cursorGroup;
	public RectTransform cursorRect;
	public RectTransform progressPoint;
	public CarController carController;
	public Text position;
	public float finalTime;
	public int finalPos;
	public bool eliminated;
	public bool raceEnded;

}
