using UnityEngine;

public struct DailyMission
{
	public DailyMission(string Id, string Title, string Decription, int ProgressPercent, bool Completed, PrizeType PrizeType, int PrizeValue) {
		this.id = Id;
		this.title = Title;
		this.decription = Decription;
		this.progressPercent = ProgressPercent;
		this.completed = Completed;
		this.prizeType = PrizeType;
		this.prizeValue = PrizeValue;
	}

	public string id;
	public string title;
	public string decription;
	public int progressPercent;
	public bool completed;
	public PrizeType prizeType;
	public int prizeValue;
}
