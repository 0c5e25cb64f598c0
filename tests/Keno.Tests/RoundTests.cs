/*
 * Plays the launch and one full round through the host's commands. What the game shows is checked
 * against GlobalStatics and against the balance the server holds, read by Game.ServerBalance.
 * ReadyToLockIn is the shared starting point for these tests and for JobTests: a signed-in launch
 * with ten tickets, the overlay dismissed and 5, 17 and 64 picked. Rounds run in engine time
 * through Engine.RunUntil, which allows up to 60 seconds for the draw to reach the result screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Keno.Tests.Game;

namespace Keno.Tests
{
    /// <summary>The launch and a full round, from the host's scenes.</summary>
    public class RoundTests
    {
        [Fact]
        public void LaunchFetchesEverythingThenShowsLoginOrStartsTheGame()
        {
            Fresh();
            SignUp();
            // Launch's Fresh resets only the phone side, so the server keeps this winner for the
            // signed-out launch's marquee to show.
            PlayUntilWin();
            Launch();
            Assert.True(Shown("Login(Clone)"));
            Assert.NotNull(GlobalStatics.gameOddsArrayString);
            Assert.NotNull(GlobalStatics.announcementJson);
            // After launch, each of the three ad waterfall prefs holds a JSON array of strings.
            Assert.All(new[] { GameConstants.kWaterfallInterPref, GameConstants.kWaterfallRefillPref, GameConstants.kWaterfallRefillClosePref },
                pref => Assert.StartsWith("[\"", PlayerPrefs.GetString(pref)));
            Assert.Equal(GlobalStatics.hotNumbers[0].ToString(), Text("HotCold/Hot/1/Number"));
            Assert.Equal(GlobalStatics.coldNumbers[4].ToString(), Text("HotCold/Cold/5/Number"));
            Assert.True(Shown("WinnersMarquee"));
            Assert.Equal(GlobalStatics.recentwinnersscrollablestring, Text("WinnersMarquee/Text"));

            // Signed in with ten tickets, the launch skips the login prefab and shows the start
            // overlay and the ticket balance.
            Launch(signedIn: true, tickets: 10);
            Assert.True(GlobalStatics.isLoggedIn);
            Assert.False(Shown("Login(Clone)"));
            Assert.True(Shown("StartOverlay"));
            Assert.Equal("10", Text("HUD/Balance"));
        }

        /// <summary>Signed in with tickets, the overlay tapped away and three numbers picked.</summary>
        internal static GameController ReadyToLockIn()
        {
            Launch(signedIn: true, tickets: 10);
            Do("Main Camera StartOverlayClick StartOverlay");
            foreach (var n in new[] { 5, 17, 64 }) Do("toggle NumberGrid/" + n);
            return Camera.main.GetComponent<GameController>();
        }

        [Fact]
        public void RoundTakesTheStakeDrawsAndShowsTheServersResult()
        {
            Launch(signedIn: true, tickets: 10);
            Do("Main Camera StartOverlayClick StartOverlay");
            // Lock_In with no picks only shows a toast and leaves the button usable, so nothing is
            // staked.
            Assert.Contains("toast: Choose your number(s) before lock in", Printed(() => Do("Main Camera Lock_In")));
            Assert.True(Find("HUD/LockIn").GetComponent<Button>().IsInteractable());

            foreach (var n in new[] { 5, 17, 64 }) Do("toggle NumberGrid/" + n);
            // With picks, Lock_In shows the interstitial and blocks board taps. The balance checks
            // below show that the stake is already synced with the server.
            Assert.Contains("ad shown: admob Interstitial", Printed(() => Do("Main Camera Lock_In")));
            Assert.Equal("no toggle to click there", Do("toggle NumberGrid/6"));
            Assert.True(Shown("AdPanel/Close"));
            var server = ServerBalance();
            Assert.Equal(server.tickets, GlobalStatics.userTickets);
            Assert.Equal(server.points, GlobalStatics.userPoints);

            Do("AdPanel CloseAd");
            Assert.True(Shown("DrawCountdown"));
            // The countdown starts between 12 and 14 seconds.
            Assert.InRange(int.Parse(Text("DrawCountdown/Count")), 12, 14);
            // While the draw is pending the phone ignores taps on the disabled buttons: one stake, the picks stay.
            Assert.Equal("button Canvas/HUD/LockIn is disabled", Do("Main Camera Lock_In"));
            Assert.Equal("button Canvas/HUD/QuickPlay is disabled", Do("Main Camera Quick_Play"));
            Assert.Equal(new[] { "5", "17", "64" }, PickedNumbers().Select(g => g.name));
            Assert.Equal(server.tickets, GlobalStatics.userTickets);
            Assert.True(Engine.RunUntil(() => Shown("ResultScreen"), 60f));

            var drawn = DrawnNumbers();
            // All 20 drawn numbers are distinct. A drawn pick shows the gold child sprite, and any
            // other drawn number has its own Image disabled.
            Assert.Equal(20, drawn.Distinct().Count());
            var hits = new[] { 5, 17, 64 }.Where(drawn.Contains).ToList();
            foreach (var n in drawn)
            {
                var number = Find("NumberGrid/" + n);
                if (hits.Contains(n)) Assert.Equal("gold", number.transform.GetChild(0).GetComponent<Image>().sprite.name);
                else Assert.False(number.GetComponent<Image>().enabled);
            }
            Assert.Equal(new[] { "5", "17", "64" }, new[] { 1, 2, 3 }.Select(i => Text("UserNumbers/Pick" + i + "/Number")));
            // The headline needs at least two hits for CONGRATULATIONS; one hit or none reads
            // TOUGH LUCK.
            Assert.Equal(hits.Count > 1 ? "CONGRATULATIONS!" : "TOUGH LUCK!", Text("ResultScreen/Headline"));
            Assert.Equal(ServerBalance().tickets, GlobalStatics.userTickets);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MusicFollowsTheRoundAndOneManagerSurvivesReloads()
        {
            ReadyToLockIn();
            // The manager from before the round is kept, to check later that a reload does not
            // replace it.
            var music = MusicManager.Instance;
            Do("Main Camera Lock_In");
            Do("AdPanel CloseAd");
            Assert.Equal("GameMusic", music.audioSource.clip.name);
            Assert.True(Engine.RunUntil(() => Shown("ResultScreen"), 60f));
            Assert.Equal("MenuMusic", music.audioSource.clip.name);

            // LoadingScene returns to GameScene on its own within ten seconds. The same
            // MusicManager survives, and only one object of that name exists.
            Engine.LoadScene("LoadingScene");
            Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "LoadingScene", 1f));
            Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "GameScene", 10f));
            Assert.Same(music, MusicManager.Instance);
            Assert.Single(Engine.AllObjects(), g => g.name == "MusicManager");
        }
    }
}
