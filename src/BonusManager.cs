/*
 * Drives the HUD bonus rank, keeping rank and progress in GlobalStatics. A slider shows progress
 * toward the points the current rank needs, and a sprite shows the rank. Adding points restarts a
 * real-time countdown. FixedUpdate eases the slider toward the stored progress and ticks the
 * countdown. It downgrades the rank when the countdown reaches zero and upgrades it once the
 * slider reaches the rank's threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BonusManager : MonoBehaviour {

    #region "UI Declaration"
    [Header("HUD Bonus UI:")]
    public Text countdownTimer;
    public Image rankImage;
    public Slider rankProgress;

    [Header("Sprite Image:")]
    public Sprite[] rankNumImages;

    [Header("Sprite Image:")]
    public Animator rankImageAnimator;

    [Header("UI Elements:")]
    public GameObject rankImageGlowEffect;
    public GameObject rankUpgradeOverlay;
    #endregion

    #region "Variables Declaration"
    bool isBonusTimerRunning;
    float thisFrameTime;
    float progressBarSpeedDelta = 0.025f;
    #endregion

    #region "Init"
    //This function is called when the scene is initialized.
    public void InitHUDBonus()
    {
        //Init Bonus UI:
        isBonusTimerRunning = false;
        countdownTimer.text = "00:00";
        rankProgress.maxValue = GlobalStatics.pointsNeedForRank[GlobalStatics.currentBonusRank];
        GlobalStatics.progressForCurrentRank = 0;
        rankProgress.value = GlobalStatics.progressForCurrentRank;
        rankImage.sprite = rankNumImages[GlobalStatics.currentBonusRank];
    }
    #endregion

    #region "Monobehaviors"
    void Start()
    {
        InitHUDBonus();
    }

    void FixedUpdate()
    {
        // MoveTowards moves the slider at most progressBarSpeedDelta per fixed step, so at 0.025
        // the bar needs 40 steps to cover one point, while the temporary 0.5 covers it in 2 steps.
        rankProgress.value = Mathf.MoveTowards(rankProgress.value, GlobalStatics.progressForCurrentRank, progressBarSpeedDelta);

        //Bonus Time Countdown:
        if (isBonusTimerRunning)
        {
            // Real time since the last tick is subtracted, so the countdown ignores
            // Time.timeScale; ResetCountdownTimer sets thisFrameTime before the first tick.
            GlobalStatics.bonusCountdownTimer -= (Time.realtimeSinceStartup - thisFrameTime);
            thisFrameTime = Time.realtimeSinceStartup;

            TimeSpan timeSpan = TimeSpan.FromSeconds(GlobalStatics.bonusCountdownTimer);
            // For example, 95.4 seconds gives TotalMinutes 1.59, cast to 1, and Seconds 35, shown
            // as "01:35".
            countdownTimer.text = string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);

            // The text turns red only on the exact text "00:30" and stays red until
            // ResetCountdownTimer sets it white again.
            if (countdownTimer.text.Equals("00:30"))
            {
                countdownTimer.color = Color.red;
            }

            if (GlobalStatics.bonusCountdownTimer <= 0)
            {
                DowngradeToLowerRank();
            }
        }

        //Progress Bar --> Upgrade Rank check:
        if(rankProgress.value >= GlobalStatics.pointsNeedForRank[GlobalStatics.currentBonusRank])
        {
            // The threshold is compared with the animated slider value, not the stored progress,
            // so the upgrade waits until the bar catches up.
            UpgradeToNextRank();
        }
    }
    #endregion

    #region "Rank Events"
    public void ResetCountdownTimer()
    {
        isBonusTimerRunning = true;
        GlobalStatics.bonusCountdownTimer = GlobalStatics.bonusRankResetTime;
        countdownTimer.color = Color.white;
        thisFrameTime = Time.realtimeSinceStartup;
    }

    public void StopCountdownTimer()
    {
        isBonusTimerRunning = false;
    }

    void UpgradeToNextRank()
    {
        //Upgrade:
        GlobalStatics.currentBonusRank++;
        rankProgress.maxValue = GlobalStatics.pointsNeedForRank[GlobalStatics.currentBonusRank];
        GlobalStatics.progressForCurrentRank = 0;
        // The higher speed lets the slider fall quickly to the new zero progress; after two
        // seconds the invoke restores 0.025.
        progressBarSpeedDelta = 0.5f;
        Invoke("NormalizeProgressBarSpeedDelta",2f); //Back to normal.

        //Upgrade Particle Effect:
        rankUpgradeOverlay.SetActive(true);

        //Image change:
        rankImage.sprite = rankNumImages[GlobalStatics.currentBonusRank];
    }

    /// <summary>
    /// Above rank 0, drops one rank and restarts the timer. At rank 0, stops the timer if there is
    /// no progress and restarts it otherwise. Progress is reset to 0 in every case.
    /// </summary>
    void DowngradeToLowerRank()
    {
        //Downgrade:
        if (GlobalStatics.currentBonusRank > 0)
        {
            GlobalStatics.currentBonusRank--;
            rankProgress.maxValue = GlobalStatics.pointsNeedForRank[GlobalStatics.currentBonusRank];

            //Image change:
            rankImage.sprite = rankNumImages[GlobalStatics.currentBonusRank];
            ResetCountdownTimer(); //Giving a chance to played since it was downgraded.
        }
        else if(GlobalStatics.progressForCurrentRank == 0)
        {
            StopCountdownTimer(); //No points no bonus.
        }
        else
        {
            ResetCountdownTimer();
        }
        GlobalStatics.progressForCurrentRank = 0;
        progressBarSpeedDelta = 0.2f;
        Invoke("NormalizeProgressBarSpeedDelta", 2f); //Back to normal.
    }

    //Invoked
    void NormalizeProgressBarSpeedDelta()
    {
        progressBarSpeedDelta = 0.025f;
    }

    #endregion

    #region "Update Statics"
    public void IncreaseProgressForRank(float valueToIncrease)
    {
        GlobalStatics.progressForCurrentRank += valueToIncrease;
        rankImageAnimator.Play("PulsateHUDBonusNum");
        rankImageGlowEffect.SetActive(true);
        // The glow lasts in proportion to the increase, e.g. 0.8 * 2 = 1.6 seconds for 2 points.
        Invoke("HideHUDProgressBarGlow", 0.8f*valueToIncrease); //Value increased.
        ResetCountdownTimer(); //Giving extra time since they collected another point.
    }

    //Called by Invoke
    void HideHUDProgressBarGlow()
    {
        rankImageGlowEffect.SetActive(false);
    }
    #endregion

}
