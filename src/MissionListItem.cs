/*
 * Binds one DailyMission to a list row. SetMission copies the title, description, prize value,
 * completion state and progress into the UI, and shows the icon that matches the prize type. Each
 * setter updates both the stored mission and its widget. SetMission must therefore run first, so
 * that the setters have a mission to write into.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionListItem : MonoBehaviour 
{
	public Image missionPic;
	public Image progressFull;

	public Image missionCompleted;
	public Text title;

	public Text desc;

    public Image prizeCase;
	public Image prizeGold;
	public Image prizeMoney;
	public Text prizeValue;
	public Button buttonCollect;

	private DailyMission _mission;

	public void SetMission(DailyMission mission)
	{
		_mission = mission;
		title.text = mission.title;
		desc.text = mission.description;
		prizeValue.text = mission.prizeValue.ToString();

		missionCompleted.gameObject.SetActive(mission.completed);
		// progressPercent is on a 0-100 scale; for example, 45 gives a fill of 0.45.
		progressFull.fillAmount = mission.progressPercent / 100.0f;


		// All three icons are hidden first, so a changed type leaves no stale icon, and a type
		// outside these three shows none.
		prizeCase.gameObject.SetActive(false);
		prizeGold.gameObject.SetActive (false);
		prizeMoney.gameObject.SetActive (false);
		if (mission.prizeType == PrizeType.CASE) 
		{
			prizeCase.gameObject.SetActive (true);
		} 
		else if (mission.prizeType == PrizeType.GOLD) 
		{
			prizeGold.gameObject.SetActive (true);
		} 
		else if (mission.prizeType == PrizeType.COIN) 
		{
			prizeMoney.gameObject.SetActive (true);
		}

	}

	public DailyMission GetMission()
	{
		return _mission;
	}

	public void SetTitle(string Title)
	{
		_mission.title = Title;
		title.text = Title;
	}

	public void SetDescription(string Description)
	{
		_mission.description = Description;
		desc.text = Description;
	}

	/// <summary>
	/// Calls SetMission again because the icon choice is made there; this also refreshes every
	/// other field.
	/// </summary>
	public void SetPrizeType(PrizeType PrizeType)
	{
		_mission.prizeType = PrizeType;
		SetMission(_mission);
	}

	public void SetPrizeValue(int Prize)
	{
		_mission.prizeValue = Prize;
		prizeValue.text = Prize.ToString();
	}

	public void SetProgressPercent(int ProgressPercent)
	{
		_mission.progressPercent = ProgressPercent;
		progressFull.fillAmount = ProgressPercent / 100.0f;
	}

	public void SetIsCompleted(bool Completed)
	{
		_mission.completed = Completed;
		missionCompleted.gameObject.SetActive(Completed);
	}
}
