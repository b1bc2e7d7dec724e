/*
 * Value record of a daily mission's identity, text, progress, completion and prize, filled field
 * by field by its constructor.
 */
using UnityEngine;

/// <summary>
/// As a struct it is copied on assignment, so setting completed on a copy leaves the original
/// unchanged.
/// </summary>
public struct DailyMission
{
	public DailyMission(string Id, string Title, string Description, int ProgressPercent, bool Completed, PrizeType PrizeType, int PrizeValue) {
		this.id = Id;
		this.title = Title;
		this.description = Description;
		this.progressPercent = ProgressPercent;
		this.completed = Completed;
		this.prizeType = PrizeType;
		this.prizeValue = PrizeValue;
	}

	public string id;
	public string title;
	public string description;
	public int progressPercent;
	public bool completed;
	public PrizeType prizeType;
	public int prizeValue;
}
