/*
 * Builds the missions list UI from MissionsManager's missions and rebuilds it after every change.
 * Init waits the given delay in a coroutine, then Refresh destroys the previous rows and clones
 * one row per mission; the rows list is the only state kept between refreshes. Each row's Claim
 * and Skip buttons change the mission through ClaimPressed or SkipPressed, which then call
 * Refresh, so every row shows the new active mission, states and prices.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the missions, one row each, cloned from an inactive row template (an Image for the state
/// colour) whose children are Name, Description, Progress (an Image, with a Text child),
/// ClaimButton and SkipButton (with a Price child).
/// </summary>
public class MissionsPopup : PopupBase
{
    [SerializeField] private GameObject rowTemplate;

    private List<GameObject> rows = new List<GameObject>();

    /// <summary>
    /// Nothing is drawn until the delay ends, and StartCoroutine needs this object to be active, or
    /// Unity will not start the coroutine.
    /// </summary>
    public void Init(float delay)
    {
        StartCoroutine(ShowRoutine(delay));
    }

    private IEnumerator ShowRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Refresh();
    }

    /// <summary>
    /// Rebuilds every row, so the states, progress and prices are current.
    /// </summary>
    private void Refresh()
    {
        foreach (var row in rows)
        {
            // Hidden at once; Destroy only takes effect at the end of the frame.
            row.SetActive(false);
            Destroy(row);
        }

        // Cleared so the list holds only the rows this refresh creates.
        rows.Clear();

        var missions = MissionsManager.Instance.Missions;
        for (int i = 0; i < missions.Count; i++)
        {
            rows.Add(CreateRow(missions[i], i));
        }
    }

    private GameObject CreateRow(BaseMission mission, int index)
    {
        var settings = GameManager.Instance.GameSettings;
        // ActiveMission is looked up again for every row; it is the first mission that is neither
        // completed nor skipped, so at most one row gets isActive.
        var isActive = mission == MissionsManager.Instance.ActiveMission;

        // Cloned under the template's parent so the row sits in the same layout; the template
        // itself stays inactive and is never added to rows.
        var row = Instantiate(rowTemplate, rowTemplate.transform.parent);
        row.name = "Mission" + index;
        row.SetActive(true);

        // Skipped wins over completed, which wins over active; for example, a mission that is both
        // completed and skipped gets SkippedColor.
        if (mission.IsSkipped)
        {
            row.GetComponent<Image>().color = settings.SkippedColor;
        }
        else if (mission.IsCompleted)
        {
            row.GetComponent<Image>().color = settings.CompletedColor;
        }
        else if (isActive)
        {
            row.GetComponent<Image>().color = settings.ActiveColor;
        }
        else
        {
            row.GetComponent<Image>().color = settings.InactiveColor;
        }

        var nameText = row.transform.Find("Name").GetComponent<TextMeshProUGUI>();
        var descriptionText = row.transform.Find("Description").GetComponent<TextMeshProUGUI>();
        nameText.text = mission.Name;
        descriptionText.text = mission.Description;
        if (isActive)
        {
            nameText.color = settings.ActiveMissionTextColor;
            descriptionText.color = settings.ActiveMissionTextColor;
        }

        var progress = row.transform.Find("Progress").GetComponent<Image>();
        progress.color = isActive ? settings.ActiveMissionProgressColor : settings.NonActiveMissionProgressColor;
        progress.sprite = isActive ? settings.ActiveMissionProgressBackground : settings.NonActiveMissionProgressBackground;
        progress.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = $"{mission.CurrentValue}/{mission.Target}";

        var claimButton = row.transform.Find("ClaimButton").GetComponent<Button>();
        claimButton.gameObject.SetActive(mission.IsCompleted && !mission.IsClaimed);
        // The lambda captures this row's mission object.
        claimButton.onClick.AddListener(() => ClaimPressed(mission));

        var skipButton = row.transform.Find("SkipButton").GetComponent<Button>();
        skipButton.gameObject.SetActive(isActive);
        skipButton.transform.Find("Price").GetComponent<TextMeshProUGUI>().text = $"x {mission.SkipPrice}";
        skipButton.onClick.AddListener(() => SkipPressed(mission));

        return row;
    }

    private void ClaimPressed(BaseMission mission)
    {
        mission.ClaimReward();
        GameManager.Instance.IncreaseCurrency(mission.Reward);
        Refresh();
    }

    private void SkipPressed(BaseMission mission)
    {
        // Without enough currency, this plays the error sound and leaves the mission and the rows
        // unchanged.
        if (!GameManager.Instance.CanAfford(mission.SkipPrice))
        {
            SoundManager.PlaySound(AudioTypes.Error);
            return;
        }

        mission.SkipMission();
        Refresh();
    }

    public void CloseButtonPressed()
    {
        Close();
    }
}
