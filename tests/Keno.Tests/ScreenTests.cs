/*
 * Drives single screens of the game scene directly: the alert dialog, result screen, bonus HUD,
 * bonus pay table, recent winners list and marquee, and the keno ball. Each test builds the scene
 * with Scene() and then calls a controller or sends a message through Do. It then advances engine
 * time with Engine.Run, Frame or RunUntil, so coroutines and animations can finish before it
 * checks labels, sprites, sizes and animator states.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Keno.Tests.Game;

namespace Keno.Tests
{
    /// <summary>Screens of the game scene that need neither the Java side nor the server.</summary>
    public class ScreenTests
    {
        [Fact]
        public void AlertDialogShowsLabelsReportsTheClickAndSpins()
        {
            var game = Scene();
            var dialog = Object.Instantiate(game.alertDialogPrefab).GetComponent<AlertDialog>();
            (int tag, GameObject go, string label) clicked = default;
            // AlertTAG is set before any click so the test can check that the callback carries it
            // back. The handler overwrites clicked with the tag, object and label it receives.
            dialog.AlertTAG = 111;
            dialog.buttonClickedEvent = (t, go, label) => clicked = (t, go, label);
            // The last label is empty, which leaves the Center button hidden; the left button
            // shows "Try Again!" and the right one "Cancel".
            dialog.ShowAlert("Keno", "Oops", "Try Again!", "Cancel", string.Empty);

            Assert.Equal("Oops", Text("AlertDialog(Clone)/Message"));
            Assert.Equal("Try Again!", Text("AlertDialog(Clone)/Left/Label"));
            Assert.False(Shown("AlertDialog(Clone)/Center"));
            // Clicking Right reports that button's label, "Cancel", together with the dialog's own
            // GameObject and tag 111.
            Do("AlertDialog(Clone) ButtonClicked Right");
            Assert.Equal((111, dialog.gameObject, "Cancel"), clicked);

            // While the spinner runs, it replaces the left label and the right button stops taking
            // clicks. StopSpinnerEnableButton hides the spinner and makes the left button
            // interactable again.
            dialog.StartSpinnerDisableButton();
            Assert.True(Shown("Left/Spinner"));
            Assert.False(Shown("Left/Label"));
            Assert.False(dialog.buttonRightGO.GetComponent<Button>().IsInteractable());
            dialog.StopSpinnerEnableButton();
            Assert.False(Shown("Left/Spinner"));
            Assert.True(dialog.buttonLeftGO.GetComponent<Button>().IsInteractable());

            // Unity finishes destroying an object only at the end of a frame, so the null check
            // waits for Engine.Frame. Unity's overloaded == reports a destroyed object as null.
            dialog.CloseALertDialog();
            Engine.Frame();
            Assert.True(dialog == null);
        }

        [Fact]
        public void ResultScreenShowsDrawPicksAndPrize()
        {
            var result = Scene().resultController;
            // The drawn balls are 4, 8, ..., 80, so of the picks 8, 9 and 40 only 8 and 40 match;
            // the third list passes exactly those.
            var drawn = Enumerable.Range(1, 20).Select(i => i * 4).ToList();
            result.InitResultScreen(new List<int> { 8, 9, 40 }, drawn, new List<int> { 8, 40 });

            Assert.Equal("4", Text("DrawNumbers/Ball1/Number"));
            Assert.Equal("80", Text("DrawNumbers/Ball20/Number"));
            Assert.Equal("9", Text("UserNumbers/Pick2/Number"));
            // Matched picks get the gold sprite and the unmatched 9 gets green. With only three
            // picks, Pick4 stays hidden.
            Assert.Equal(new[] { "gold", "green", "gold" }, new[] { 1, 2, 3 }.Select(i => Find("UserNumbers/Pick" + i).GetComponent<Image>().sprite.name));
            Assert.False(Shown("UserNumbers/Pick4"));

            // The ticket count is padded to four characters before "and".
            result.UpdatePrizeWon("D7", "tickets", 25, 250);
            Assert.Equal("25  <color=#1>and</color>", Text("ResultScreen/WonTickets"));
            // Points are not padded. Any non-zero prize brings the winning headline, the
            // ClaimPrize button and the draw id.
            Assert.Equal("250", Text("ResultScreen/WonPoints"));
            Assert.Equal("CONGRATULATIONS!", Text("ResultScreen/Headline"));
            Assert.True(Shown("ResultScreen/ClaimPrize"));
            Assert.Equal("D7", Text("ResultScreen/DrawID"));

            // Zero tickets and zero points switch the screen to the losing layout: TOUGH LUCK!, an
            // empty ticket label, and TryAgain instead of ClaimPrize.
            result.UpdatePrizeWon("D8", "tickets", 0, 0);
            Assert.Equal("TOUGH LUCK!", Text("ResultScreen/Headline"));
            Assert.Equal(string.Empty, Text("ResultScreen/WonTickets"));
            Assert.False(Shown("ResultScreen/ClaimPrize"));
            Assert.True(Shown("ResultScreen/TryAgain"));
        }

        [Fact]
        public void BonusHudFillsRanksUpAndCountsDown()
        {
            Scene();
            var bonus = Find("BonusHUD").GetComponent<BonusManager>();
            // A fresh HUD shows 00:00 and needs 5 progress to reach rank 1.
            Assert.Equal("00:00", Text("BonusHUD/Countdown"));
            Assert.Equal(5f, bonus.rankProgress.maxValue);

            // Adding 5 at rank 0 fills the bar, which lights the glow, pulses the rank image and
            // starts the countdown, reading 02:59 right after.
            Do("BonusHUD IncreaseProgressForRank 5");
            Assert.True(Shown("BonusHUD/Glow"));
            Assert.Equal("PulsateHUDBonusNum", bonus.rankImageAnimator.state);
            Assert.Equal("02:59", Text("BonusHUD/Countdown"));

            // The rank-up comes within ten seconds of engine time. The overlay then fades in with
            // the rank1 badge, the HUD badge changes, and rank 1 needs 6 progress instead of 5.
            Assert.True(Engine.RunUntil(() => GlobalStatics.currentBonusRank == 1, 10f));
            Assert.True(Shown("RankUpgradeOverlay"));
            Assert.Equal("rank1", Find("RankUpgradeOverlay/Rank").GetComponent<Image>().sprite.name);
            Assert.Equal("BlackBGFadeIn", Find("RankUpgradeOverlay").GetComponent<Animator>().state);
            Assert.Equal("rank1", bonus.rankImage.sprite.name);
            Assert.Equal(6f, bonus.rankProgress.maxValue);
            // Two more seconds are needed before the glow is switched off.
            Engine.Run(2f);
            Assert.False(Shown("BonusHUD/Glow"));

            // Countdown over: down a rank with a fresh countdown, then at rank 0 with no points it stops.
            GlobalStatics.bonusCountdownTimer = 0.5f;
            // With 0.5 seconds left, one second of engine time expires the timer. The rank drops
            // from 1 to 0, the bar maximum returns to 5 and the new countdown is above 170
            // seconds.
            Engine.Run(1f);
            Assert.Equal(0, GlobalStatics.currentBonusRank);
            Assert.Equal("rank0", bonus.rankImage.sprite.name);
            Assert.Equal(5f, bonus.rankProgress.maxValue);
            Assert.True(GlobalStatics.bonusCountdownTimer > 170);
            GlobalStatics.bonusCountdownTimer = 0.5f;
            Engine.Run(1f);
            // The second expiry happens at rank 0 with no points, so the timer is not restarted
            // and keeps its value through another second.
            var stoppedAt = GlobalStatics.bonusCountdownTimer;
            Engine.Run(1f);
            Assert.Equal(stoppedAt, GlobalStatics.bonusCountdownTimer);
        }

        [Fact]
        public void BonusScreenShowsBaseAndBonusPays()
        {
            Scene();
            // The pay rows come from the shared odds JSON and the current rank, so both must be
            // set before the screen is activated.
            GlobalStatics.gameOddsArrayString = OddsJson;
            GlobalStatics.currentBonusRank = 2;
            Do("BonusScreen SetActive true");

            // At rank 2 the next-rank badge is rank3. Row 5 pays 2 tickets base and 4 in the bonus
            // column, and large values are shortened with k, as in 100k and 2000k.
            Assert.Equal("rank3", Find("BonusScreen/RankNext").GetComponent<Image>().sprite.name);
            Assert.Equal("2", Text("Content/Row5/Pays/Tickets"));
            Assert.Equal("4", Text("Content/Row5/Bonus/Tickets"));
            Assert.Equal("100k", Text("Content/Row10/Pays/Tickets"));
            Assert.Equal("2000k", Text("Content/Row10/Bonus/Points"));

            // Choosing level 3 limits the table to three rows, so Row4 is hidden. The content
            // height is three rows of 59 plus 4, which is 181.
            Do("toggle BonusScreen/Levels/3");
            Assert.Equal("32", Text("Content/Row3/Bonus/Tickets"));
            Assert.False(Shown("Content/Row4"));
            Assert.Equal(59 * 3 + 4, ((RectTransform)Find("BonusScreen/Content").transform).sizeDelta.y);
        }

        [Fact]
        public void RecentWinnersRowsSnapAndTheMarqueeWraps()
        {
            var game = Scene();
            // Two winners fill two rows, so Winner3 stays hidden and the content is 2 × 63.881 =
            // 127.762 tall.
            GlobalStatics.recentWinnersArray = JSON.Parse("[{\"name\":\"ann\",\"tickets\":30,\"point_value\":300},{\"name\":\"bob\",\"tickets\":4,\"point_value\":40}]").AsArray;
            Do("RecentWinners SetActive true");
            Assert.Equal("ann", Text("Winner1/Name"));
            Assert.Equal("40", Text("Winner2/Points"));
            Assert.False(Shown("Winner3"));
            var content = (RectTransform)Find("RecentWinners/Content").transform;
            Assert.Equal(2 * 63.881f, content.sizeDelta.y, 3);

            // OnDragUp snaps the list: from y 100 it moves to 127.762, the height of both rows,
            // while from y 20 it returns to 0.
            content.localPosition = new Vector3(0, 100, 0);
            Do("RecentWinners OnDragUp");
            Assert.Equal(127.762f, content.localPosition.y, 3);
            content.localPosition = new Vector3(0, 20, 0);
            Do("RecentWinners OnDragUp");
            Assert.Equal(0f, content.localPosition.y);

            // After StartMarquee the text moves left within a second. Within 15 seconds it returns
            // exactly to its start x, so the marquee wraps.
            var ticker = game.recentWinnersMarqueeHUD.textForMarquee;
            game.recentWinnersMarqueeHUD.StartMarquee("ann, bob");
            float start = ticker.rectTransform.localPosition.x;
            Engine.Run(1f);
            Assert.True(ticker.rectTransform.localPosition.x < start);
            Assert.True(Engine.RunUntil(() => ticker.rectTransform.localPosition.x == start, 15f));
        }

        [Fact]
        public void KenoBallReachesItsTarget()
        {
            // StartAnimation shows the ball, which must report BallReachedDestination within 3
            // seconds and end within 0.4 units of the target.
            var ball = Scene().kenoBall.GetComponent<KenoBallController>();
            var target = new Vector3(3, 2, 0);
            ball.StartAnimation(target);
            Assert.True(ball.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => ball.BallReachedDestination, 3f));
            Assert.True(Vector3.Distance(target, ball.transform.position) <= 0.4f);

            // ResetKenoBall hides the ball and clears IsAnimating.
            ball.ResetKenoBall();
            Assert.False(ball.gameObject.activeSelf);
            Assert.False(ball.IsAnimating);
        }
    }
}
