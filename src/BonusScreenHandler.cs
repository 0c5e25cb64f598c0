/*
 * Fills and refreshes a bonus HUD from shared values in GlobalStatics: a rank progress slider, the
 * current and next rank sprites, a countdown clock and an odds table. The table is built from the
 * JSON text in GlobalStatics.gameOddsArrayString. Start builds it once for the 10-pick list, and
 * OnOddsTabToggle rebuilds it for whichever tab is chosen. Rows are taken by position from
 * oddsViewContent's children. FixedUpdate reads the progress and timer values every physics step,
 * so changes made elsewhere show without any call into this class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class BonusScreenHandler : MonoBehaviour {

    [Header("HUD Bonus UI:")]
    public Text countdownTimer;
    public Image rankImageCurrent, rankImageNext;
    public Slider rankProgress;    

    [Header("Sprite Image:")]
    public Sprite[] rankNumImages;

    [Header("UI Elements:")]
    public GameObject oddsViewContent;

    

    // Use this for initialization
    void Start () {
        // The slider maximum is the points needed for the current rank, and it is read only here
        // in Start.
        rankProgress.maxValue = GlobalStatics.pointsNeedForRank[GlobalStatics.currentBonusRank];
        // The table opens on the 10-pick odds, and the JSON lookups use this number as a string
        // key, "10".
        int pickCount = 10;
        if (GlobalStatics.gameOddsArrayString != null)
        {
            JSONNode oddsJson = JSON.Parse(GlobalStatics.gameOddsArrayString);

            // Expects the shape {"tickets": {"10": [...]}, "points": {"10": [...]}}; both arrays
            // are read from index 1 up to pickCount, so index 0 is never shown.
            JSONArray ticketsArray = oddsJson["tickets"][pickCount + ""].AsArray;
            JSONArray pointsArray = oddsJson["points"][pickCount + ""].AsArray;

            // An empty tickets list sets pickCount to 0, so no row is filled and the loop below
            // hides all ten.
            if (ticketsArray.Count == 0)
            {
                pickCount = 0;
            }

            // Uses JSON indices 1..pickCount, which map to child rows 0..pickCount-1, so the
            // content must have at least 10 children.
            for (int items = 1; items <= pickCount; items++)
            {
                GameObject oddsItemGo = oddsViewContent.transform.GetChild(items - 1).gameObject;
                oddsItemGo.SetActive(true);
                // The row label is the 1-based index followed by padding spaces.
                oddsItemGo.transform.GetChild(0).GetComponent<Text>().text = items + "           ";

                GameObject defaultContent = oddsItemGo.transform.GetChild(1).gameObject;

                // The JSON node converts implicitly to its string value. Values longer than three
                // characters drop their last three digits and gain a "k", which truncates rather
                // than rounds: "12500" becomes "12k" and "999" stays as it is.
                string tempMatch = ticketsArray[items];
                if (tempMatch.Length > 3)
                {
                    tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                }
                defaultContent.transform.GetChild(0).GetComponent<Text>().text = tempMatch;
                tempMatch = pointsArray[items];
                if (tempMatch.Length > 3)
                {
                    tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                }
                // Children 0 and 4 of each content block hold the tickets and points texts; the
                // other children are left untouched.
                defaultContent.transform.GetChild(4).GetComponent<Text>().text = tempMatch;

                GameObject bonusContent = oddsItemGo.transform.GetChild(2).gameObject;
                // The bonus column multiplies each base value by currentBonusRank before the same
                // shortening, so 250 tickets at rank 4 shows "1k".
                tempMatch = ticketsArray[items].AsInt * GlobalStatics.currentBonusRank + "";
                if (tempMatch.Length > 3)
                {
                    tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                }
                bonusContent.transform.GetChild(0).GetComponent<Text>().text = tempMatch;
                tempMatch = pointsArray[items].AsInt * GlobalStatics.currentBonusRank + "";
                if (tempMatch.Length > 3)
                {
                    tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                }
                bonusContent.transform.GetChild(4).GetComponent<Text>().text = tempMatch;
            }
        }
        else {
            // With no odds JSON, no row is filled and the loop below hides all ten.
            pickCount = 0;            
        }

        // Hides every row after pickCount up to the fixed limit of 10, so only the filled rows
        // stay visible.
        for (int items = pickCount + 1; items <= 10; items++)
        {
            oddsViewContent.transform.GetChild(items - 1).gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // rankNumImages is indexed by rank and must hold at least currentBonusRank + 2 sprites,
        // because the next rank's sprite is also read. Running this in OnEnable refreshes both
        // sprites each time the HUD is shown again.
        rankImageCurrent.sprite = rankNumImages[GlobalStatics.currentBonusRank];
        rankImageNext.sprite = rankNumImages[GlobalStatics.currentBonusRank + 1];
    }

    void FixedUpdate()
    {
        // Eases the slider toward the shared progress value by at most 10 units per fixed step
        // instead of jumping there.
        rankProgress.value = Mathf.MoveTowards(rankProgress.value, GlobalStatics.progressForCurrentRank, 10);
        TimeSpan t = TimeSpan.FromSeconds(GlobalStatics.bonusCountdownTimer);
        // Minutes come from TotalMinutes, so times past an hour keep counting up: 95 seconds shows
        // "01:35" and 3700 seconds shows "61:40".
        countdownTimer.text = string.Format("{0:00}:{1:00}", (int)t.TotalMinutes, t.Seconds);
        // Together these conditions mean under 60 seconds with a seconds part of 30 or less, so
        // the clock is red from 00:30 down and white at 00:31.
        if (t.TotalMinutes < 1 && t.Seconds <= 30)
        {
            countdownTimer.color = Color.red;
        }
        else {
            countdownTimer.color = Color.white;
        }
    }


    public void OnOddsTabToggle(GameObject _tabGO)
    {
        // The handler does nothing unless the passed tab's Toggle is on.
        if (_tabGO.GetComponent<Toggle>().isOn)
        {
            // The tab object's name must be a whole number, since it becomes the pick count and
            // the JSON key; int.Parse throws on any other name. oddsViewContent needs at least
            // that many children.
            int pickCount = int.Parse(_tabGO.name);
            if (GlobalStatics.gameOddsArrayString != null)
            {
                JSONNode oddsJson = JSON.Parse(GlobalStatics.gameOddsArrayString);

                JSONArray ticketsArray = oddsJson["tickets"][pickCount + ""].AsArray;
                JSONArray pointsArray = oddsJson["points"][pickCount + ""].AsArray;

                if (ticketsArray.Count == 0)
                {
                    pickCount = 0;
                }

                for (int items = 1; items <= pickCount; items++)
                {
                    GameObject oddsItemGo = oddsViewContent.transform.GetChild(items - 1).gameObject;
                    oddsItemGo.SetActive(true);
                    oddsItemGo.transform.GetChild(0).GetComponent<Text>().text = items + "           ";

                    GameObject defaultContent = oddsItemGo.transform.GetChild(1).gameObject;

                    string tempMatch = ticketsArray[items];
                    if (tempMatch.Length > 3)
                    {
                        tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                    }
                    defaultContent.transform.GetChild(0).GetComponent<Text>().text = tempMatch;
                    tempMatch = pointsArray[items];
                    if (tempMatch.Length > 3)
                    {
                        tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                    }
                    defaultContent.transform.GetChild(4).GetComponent<Text>().text = tempMatch;

                    GameObject bonusContent = oddsItemGo.transform.GetChild(2).gameObject;
                    tempMatch = ticketsArray[items].AsInt * GlobalStatics.currentBonusRank + "";
                    if (tempMatch.Length > 3)
                    {
                        tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                    }
                    bonusContent.transform.GetChild(0).GetComponent<Text>().text = tempMatch;
                    tempMatch = pointsArray[items].AsInt * GlobalStatics.currentBonusRank + "";
                    if (tempMatch.Length > 3)
                    {
                        tempMatch = tempMatch.Substring(0, tempMatch.Length - 3) + "k";
                    }
                    bonusContent.transform.GetChild(4).GetComponent<Text>().text = tempMatch;
                }
            }
            else
            {
                pickCount = 0;
            }

            for (int items = pickCount + 1; items <= 10; items++)
            {
                oddsViewContent.transform.GetChild(items - 1).gameObject.SetActive(false);
            }

            Vector2 size = oddsViewContent.GetComponent<RectTransform>().sizeDelta;
            // Sizes the scroll content to the visible rows at 59 units each plus 4, so 6 rows give
            // 358 and an empty table gives 4.
            size.y = 59 * pickCount + 4;
            oddsViewContent.GetComponent<RectTransform>().sizeDelta = size;

        }
    }

}
