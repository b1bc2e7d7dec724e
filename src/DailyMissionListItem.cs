/*
 * Shows one daily mission as a list row. SetMission stores the mission and fills the title,
 * description, prize text, completion mark, progress fill and at most one prize icon. Each setter
 * then changes one field on the stored mission and refreshes only the matching widget. SetMission
 * must run before GetMission or any setter, because they all read or write the stored mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionListItem : MonoBehaviour
{
    public Image progressFull;
    public Image missionCompleted;

    public Text title;
    public Text desc;

    public Image prizeCase;
    public Image prizeGold;
    public Image prizeMoney;
    public Text prizeValue;

    public Button buttonCollect;

    private DailyMission _dailyMission;

    public void SetMission(DailyMission dailyMission)
    {
        _dailyMission = dailyMission;

        title.text = dailyMission.title;
        desc.text = dailyMission.description;
        prizeValue.text = dailyMission.prizeValue.ToString();

        missionCompleted.gameObject.SetActive(dailyMission.completed);
        // progressPercent is treated as 0–100 and mapped to fillAmount's 0–1 range, so 45 gives
        // 0.45.
        progressFull.fillAmount = dailyMission.progressPercent / 100f;

        // All three icons are hidden first so an icon from an earlier call does not stay visible.
        // A prize type other than these three leaves no icon shown.
        prizeCase.gameObject.SetActive(false);
        prizeGold.gameObject.SetActive(false);
        prizeMoney.gameObject.SetActive(false);

        if(dailyMission.prizeType == PrizeType.CASE)
        {
            prizeCase.gameObject.SetActive(true);
        }
        else if(dailyMission.prizeType == PrizeType.GOLD)
        {
            prizeGold.gameObject.SetActive(true);
        }
        else if(dailyMission.prizeType == PrizeType.COIN)
        {
            prizeMoney.gameObject.SetActive(true);
        }
    }

    public DailyMission GetMission()
    {
        return _dailyMission;
    }

    public void SetTitle(string Title)
    {
        // This writes through the mission stored by SetMission, which must have run first.
        _dailyMission.title = Title;
        title.text = Title;
    }

    public void SetDescription(string Description)
    {
        _dailyMission.description = Description;
        desc.text = Description;
    }

    public void SetPrizeType(PrizeType PrizeType)
    {
        _dailyMission.prizeType = PrizeType;
        // This re-runs the full refresh rather than toggling icons here, which reuses SetMission's
        // hide-then-show logic for the icons.
        SetMission(_dailyMission);
    }

    public void SetPrizeValue(int Prize)
    {
        _dailyMission.prizeValue = Prize;
        prizeValue.text = Prize.ToString();
    }

    public void SetProgressPercent(int ProgressPercent)
    {
        _dailyMission.progressPercent = ProgressPercent;
        progressFull.fillAmount = ProgressPercent/100f;
    }

    public void SetIsCompleted(bool Completed)
    {
        _dailyMission.completed = Completed;
        missionCompleted.gameObject.SetActive(Completed);
    }
}
