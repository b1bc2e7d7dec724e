/*
 * Acts as an in-game editing panel for the race being played. Edit opens the tool window and
 * copies the current race's settings and its saved lose count into input fields. Update writes the
 * non-empty numeric fields back and then closes the window. OnEditButtonClicked must run before
 * OnUpdateButtonClicked, because only Edit sets raceData; without it, Update just hides the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RacesEditorController : MonoBehaviour
{
    public GameObject toolWindow;
    public InputField racingMode;
    public InputField racers;
    public InputField difficulty;
    public InputField trafficRate;
    public InputField distance;
    public InputField time;
    public InputField lostRaceCount;
    public InputField trafficMobility;

    /// <summary>
    /// Holds the same RaceData object that sits in the current gang's races array, so the
    /// assignments in OnUpdateButtonClicked change that race in memory directly.
    /// </summary>
    private RaceData raceData;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnUpdateButtonClicked()
    {
        if (raceData != null)
        {
            // An empty field is skipped, so the race keeps its value. Non-numeric text makes
            // float.Parse throw, which stops the remaining updates.
            if (trafficRate.text != string.Empty)
            {
                raceData.trafficRate = float.Parse(trafficRate.text);
            }
            if (difficulty.text != string.Empty)
            {
                raceData.difficulty = float.Parse(difficulty.text);
            }
            if (distance.text != string.Empty)
            {
                raceData.distance = float.Parse(distance.text);
            }
            if (time.text != string.Empty)
            {
                raceData.time = float.Parse(time.text);
            }
            if (trafficMobility.text != string.Empty)
            {
                raceData.trafficMobility = float.Parse(trafficMobility.text);
            }
            if (lostRaceCount.text != string.Empty)
            {
                DataController.instance.setLoseRaceCountForRace(RacingController.instance.currentGangId, RacingController.instance.currentRace.id, Int32.Parse(lostRaceCount.text));
            }
            // Energy is refilled each time edits are applied, whether or not any field actually
            // changed.
            EnergyDataController.FillEnergy();
        }

        toolWindow.SetActive(false);
    }

    public void OnEditButtonClicked()
    {
        toolWindow.SetActive(true);

        raceData = RacingController.instance.GetRaceData(RacingController.instance.currentRace.id);

        racingMode.text = raceData.raceMode.ToString();
        trafficRate.text = raceData.trafficRate.ToString();
        string raceString = string.Empty;
        for (int i = 0; i < raceData.racers.Length; i++)
        {
            // Joins the racer labels with commas and no trailing separator; for example, three
            // racers A, B and C give "A,B,C". An empty array leaves the field blank.
            string separator = (i < raceData.racers.Length - 1) ? "," : string.Empty;
            raceString = raceString + raceData.racers[i].ToString() + separator;

        }
        racers.text = raceString;
        trafficMobility.text = raceData.trafficMobility.ToString();
        difficulty.text = raceData.difficulty.ToString();
        distance.text = raceData.distance.ToString();
        time.text = raceData.time.ToString();

        int loseCount = DataController.instance.getLoseRaceCountForRace(RacingController.instance.currentGangId, RacingController.instance.currentRace.id);        
        lostRaceCount.text = loseCount.ToString();
    }

    public void OnCloseButtonClicked()
    {
        toolWindow.SetActive(false);
    }

}
