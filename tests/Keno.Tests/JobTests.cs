/*
 * Drives the game's screens through the host's text commands, the way a player would. Every test
 * begins from Game.Launch, or from RoundTests.ReadyToLockIn, which calls it, so each starts from
 * Game.Fresh. Do calls a method on an object found by path. Results are read back from shown
 * objects and text labels, from GlobalStatics and from the server's own balance. Printed captures
 * what the Java side writes to the console. WithKey swaps the KENO_API_KEY setting for the span of
 * one action, to make server requests fail, and then puts the real key back.
 */
using System;
using System.Linq;
using System.Reflection;
using com.renvirex.zenvoto.aphone;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Keno.Tests.Game;

namespace Keno.Tests
{
    /// <summary>Every other job, played from the host's scenes as a player would.</summary>
    public class JobTests
    {
        /// <summary>
        /// WithSetting restores the old value in a finally block, so an assertion that fails inside
        /// the action still leaves the real key in place for later tests.
        /// </summary>
        static void WithKey(string key, Action action) => WithSetting("KENO_API_KEY", key, action);

        /// <summary>
        /// Any value other than Game.Key. Each test that passes it expects the requests made under
        /// it to fail.
        /// </summary>
        const string BadKey = "not-the-servers-key-0123456789abcdef";

        /// <summary>
        /// Reads the picks from the names of the toggled NumberGrid children, in child order; a
        /// board holding 5, 17 and 64 gives [5, 17, 64].
        /// </summary>
        static int[] Picks() => PickedNumbers().Select(g => int.Parse(g.name)).ToArray();

        [Fact]
        public void LoginPagesSwitchAndLinksOpenOnTheJavaSide()
        {
            Launch();
            // Signed out, the launch leaves the Login(Clone) prefab up, and changeLoginPage picks
            // the email or the Facebook page by its argument.
            Do("Login(Clone) changeLoginPage changeloginwithemail");
            Assert.True(Shown("Login(Clone)/EmailPage"));
            Assert.False(Shown("Login(Clone)/FacebookPage"));
            // Only the link and dialog calls are captured. The switch back to the Facebook page
            // among them is checked afterwards by that page showing again.
            var printed = Printed(() =>
            {
                Do("Login(Clone) forgotPassword");
                Do("Login(Clone) changeLoginPage changeloginwithFB");
                Do("Login(Clone) tncButtonClick");
                Do("Login(Clone) privacyButtonClick");
            });
            Assert.True(Shown("Login(Clone)/FacebookPage"));
            Assert.Contains("forgot password dialog shown", printed);
            Assert.Contains("web view: Terms and Conditions https://search.zentrova.example/mobile/terms", printed);
            Assert.Contains("web view: Zentrova Privacy Policy", printed);
        }

        [Fact]
        public void SkipSignInStartsTheGameSignedOut()
        {
            Launch();
            // Skipping sign-in prints the close message, removes the login prefab and shows the
            // start overlay, while GlobalStatics.isLoggedIn stays false.
            Assert.Contains("App closed from login Screen", Printed(() => Do("Login(Clone) skipLogin")));
            Assert.False(Shown("Login(Clone)"));
            Assert.True(Shown("StartOverlay"));
            Assert.False(GlobalStatics.isLoggedIn);
        }

        [Fact]
        public void PicksStopAtTenAndTheOddsWindowFollows()
        {
            RoundTests.ReadyToLockIn();
            Do("Main Camera Reset_Game");
            // Eleven taps on a board that takes ten: the eleventh is refused, so the picks stay 1
            // to 10.
            for (int n = 1; n <= 11; n++) Do("toggle NumberGrid/" + n);
            Assert.Equal(Enumerable.Range(1, 10), Picks());
            // With ten picks, Row0 is for 0 hits and Row4 for 8 hits, and no Row7 exists. The hit
            // labels carry two trailing spaces, which the assertions match exactly.
            Assert.Equal("0  ", Text("GameOdds/Hits/Row0/Hits"));
            Assert.Equal("10", Text("GameOdds/Hits/Row0/Pays/Points"));
            Assert.Equal("8  ", Text("GameOdds/Hits/Row4/Hits"));
            Assert.Equal("1k", Text("GameOdds/Hits/Row4/Pays/Tickets"));
            Assert.Equal("1000k", Text("GameOdds/Hits/Row6/Pays/Points"));
            Assert.False(Shown("GameOdds/Hits/Row7"));

            // Untapping 10 leaves nine picks and rebuilds the window, whose first row is now for 4
            // hits.
            Do("toggle NumberGrid/10");
            Assert.Equal(9, Picks().Length);
            Assert.Equal("4  ", Text("GameOdds/Hits/Row0/Hits"));
        }

        [Fact]
        public void QuickPlayPicksTenDistinctNumbers()
        {
            RoundTests.ReadyToLockIn();
            Do("Main Camera Quick_Play");
            // A distinct count of ten proves Quick_Play chose ten different numbers. For ten picks
            // the odds window again starts at 0 hits.
            Assert.Equal(10, Picks().Distinct().Count());
            Assert.True(Shown("GameOdds"));
            Assert.Equal("0  ", Text("GameOdds/Hits/Row0/Hits"));
        }

        [Fact]
        public void ResetClearsTheBoard()
        {
            RoundTests.ReadyToLockIn();
            // ReadyToLockIn left three picks. Reset empties the board and swaps the GameOdds
            // window for GameOddsEmpty.
            Do("Main Camera Reset_Game");
            Assert.Empty(Picks());
            Assert.True(Shown("GameOddsEmpty"));
            Assert.False(Shown("GameOdds"));
        }

        [Fact]
        public void BetWrapsAndScalesTheOdds()
        {
            // Ten tickets let the bet go above 1. With one pick at bet 1, the top row pays 3
            // tickets.
            Launch(signedIn: true, tickets: 10);
            Do("Main Camera StartOverlayClick StartOverlay");
            Do("toggle NumberGrid/1");
            Assert.Equal("3", Text("GameOdds/Hits/Row0/Pays/Tickets"));
            // Left from bet 1 wraps to the top bet of 10, and the shown pay scales with it: 3 × 10
            // = 30. Right from 10 wraps back to 1.
            Do("Main Camera UpdateBet left");
            Assert.Equal("10", Text("HUD/Bet"));
            Assert.Equal("30", Text("GameOdds/Hits/Row0/Pays/Tickets"));
            Do("Main Camera UpdateBet right");
            Assert.Equal("1", Text("HUD/Bet"));
        }

        [Fact]
        public void CurrencyScreenSignedOutAndSignedIn()
        {
            // Signed out, the currency screen shows only login prompts, and OpenLoginPage replaces
            // it with the login prefab.
            Launch();
            Do("Login(Clone) skipLogin");
            Do("Main Camera ShowCurrencyScreen");
            Assert.True(Shown("CurrencySelector/TicketsLogin"));
            Assert.True(Shown("CurrencySelector/PointsLoginToEarn"));
            Assert.False(Shown("CurrencySelector/tickets"));
            Do("Main Camera OpenLoginPage");
            Assert.True(Shown("Login(Clone)"));
            Assert.False(Shown("CurrencySelector"));

            // Signed up: 50 points and no tickets; the bet's top comes from the chosen balance.
            Launch(signedIn: true);
            Do("Main Camera ShowCurrencyScreen");
            Assert.True(Shown("CurrencySelector/points"));
            Assert.True(Shown("CurrencySelector/TicketsRefill"));
            Assert.Equal("50", Text("CurrencySelector/PointsValue"));
            // Choosing points turns the currency toggle off, and the HUD switches to the 50-point
            // balance and the points icon.
            Do("Main Camera PlayGameCurrencySelected points");
            Assert.False(Find("CurrencyToggle").GetComponent<Toggle>().isOn);
            Assert.Equal("50", Text("HUD/Balance"));
            Assert.Equal("points", Find("HUD/CurrencyIcon").GetComponent<Image>().sprite.name);
            Do("Main Camera UpdateBet left");
            Assert.Equal("10", Text("HUD/Bet"));
            // With points chosen, the overlay opens the board even with zero tickets, where the
            // ticket currency would open the refill menu instead.
            Do("Main Camera StartOverlayClick StartOverlay");
            Assert.False(Shown("RefillMenu"));
            Assert.False(Shown("StartOverlay"));
            // With no tickets the server stakes the round from points.
            Do("toggle NumberGrid/7");
            Do("toggle NumberGrid/21");
            PlayRound();
            // odds.json holds pays under "points" by pick count and then by hits. With two picks,
            // the pay for the number of hits among 7 and 21 is multiplied by the bet of 10. If one
            // hit paid 1, that gives 10, and the balance is 50 − 10 + 10 = 50.
            int pointsWon = JSON.Parse(OddsJson)["points"]["2"][new[] { 7, 21 }.Count(DrawnNumbers().Contains)].AsInt * 10;
            Assert.Equal(50 - 10 + pointsWon, ServerBalance().points);

            // Toggling the currency reopens the selector.
            Do("toggle CurrencyToggle");
            Assert.True(Shown("CurrencySelector"));
        }

        [Fact]
        public void StartOverlayOpensRefillWithoutTicketsElseTheBoard()
        {
            // A fresh sign-up has no tickets, so the overlay tap opens the refill menu and keeps
            // the overlay.
            Launch(signedIn: true);
            Do("Main Camera StartOverlayClick StartOverlay");
            Assert.True(Shown("RefillMenu"));
            Assert.True(Shown("StartOverlay"));

            // After one refill the same tap clears the overlay, and the bet starts at 1.
            Refill();
            Do("Main Camera StartOverlayClick StartOverlay");
            Assert.False(Shown("StartOverlay"));
            Assert.Equal("1", Text("HUD/Bet"));

            // Signed in again after a round: the overlay comes back and brings that round's picks.
            foreach (var n in new[] { 5, 17, 64 }) Do("toggle NumberGrid/" + n);
            PlayRound();
            // The Java side's expiry message and then the login success are sent by hand. Each
            // Run(1f) lets the scene handle one message before the next is sent.
            Engine.UnitySendMessage("Main Camera", "NeedLoginWindowUnity", "expired");
            Engine.Run(1f);
            Engine.UnitySendMessage("Login(Clone)", "LoginSuccessful", "success");
            Engine.Run(1f);
            // The picks stay hidden while the overlay is up and come back only once it is tapped.
            Assert.Empty(Picks());
            Do("Main Camera StartOverlayClick StartOverlay");
            Assert.Equal(new[] { 5, 17, 64 }, Picks());
        }

        [Fact]
        public void DrawFailureRetriesThenAlertsWithTryAgainAndCancel()
        {
            RoundTests.ReadyToLockIn();
            // The draw request fails under the bad key, but the alert waits until the ad panel is
            // closed.
            WithKey(BadKey, () => Do("Main Camera Lock_In"));
            Assert.False(Shown("AlertDialog(Clone)"));
            Do("AdPanel CloseAd");
            Assert.Equal("Try Again!", Text("AlertDialog(Clone)/Left/Label"));

            var dialog = Find("AlertDialog(Clone)").GetComponent<AlertDialog>();
            // Try Again under the bad key: the left button shows its spinner while the retry is
            // out. After a second of play the spinner is gone and the button can be pressed again,
            // so the dialog stays up for another try.
            WithKey(BadKey, () =>
            {
                dialog.ButtonClicked(dialog.buttonLeftGO);
                Assert.True(Shown("Left/Spinner"));
                Engine.Run(1f);
            });
            Assert.False(Shown("Left/Spinner"));
            Assert.True(dialog.buttonLeftGO.GetComponent<Button>().IsInteractable());

            // With the real key back, Try Again closes the dialog and the countdown runs on to the
            // result.
            Do("AlertDialog(Clone) ButtonClicked Left");
            Assert.False(Shown("AlertDialog(Clone)"));
            Assert.True(Shown("DrawCountdown"));
            Assert.True(Engine.RunUntil(() => Shown("ResultScreen"), 60f));

            // Cancel syncs the stake back from the server and starts over.
            Do("Main Camera ClaimPrize");
            WithKey(BadKey, () => Do("Main Camera Lock_In"));
            Do("AdPanel CloseAd");
            Do("AlertDialog(Clone) ButtonClicked Right");
            Assert.False(Shown("AlertDialog(Clone)"));
            Assert.True(Find("HUD/LockIn").GetComponent<Button>().IsInteractable());
            // Cancel leaves Lock In usable and sets GlobalStatics.userTickets to the server's
            // count.
            Assert.Equal(ServerBalance().tickets, GlobalStatics.userTickets);

            // The ad closes by itself before the second failure, which raises the alert at once. After
            // Cancel, an ad that closes before the server answers the next round raises none.
            PlayerPrefs.SetString(GameConstants.kWaterfallInterPref, string.Empty);
            WithKey(BadKey, () => Do("Main Camera Lock_In"));
            Do("AlertDialog(Clone) ButtonClicked Right");
            var game = Camera.main.GetComponent<GameController>();
            // Engine.Call runs Lock_In and CloseAd directly on the GameController and its
            // adHandler, back to back with no Engine.Run between them.
            Engine.Call(game, "Lock_In");
            Engine.Call(game.adHandler, "CloseAd");
            Assert.False(Shown("AlertDialog(Clone)"));
        }

        [Fact]
        public void ClaimPrizeSyncsAndRestartsOrAlertsOffline()
        {
            RoundTests.ReadyToLockIn();
            PlayRound();
            // The local count is set to a wrong 99, so the check after ClaimPrize proves that the
            // HUD balance comes from the server.
            GlobalStatics.userTickets = 99;
            Do("Main Camera ClaimPrize");
            Assert.False(Shown("ResultScreen"));
            Assert.Equal(ServerBalance().tickets.ToString(), Text("HUD/Balance"));
            // The last round's picks, 5, 17 and 64, stay on the board for the next round.
            Assert.Equal(new[] { 5, 17, 64 }, Picks());
            Assert.True(Find("HUD/LockIn").GetComponent<Button>().IsInteractable());

            PlayRound();
            // Offline, ClaimPrize raises the sync alert. Left while still offline keeps the dialog
            // up, and Left once back online closes it.
            UnityPlayerActivity.Online = false;
            Do("Main Camera ClaimPrize");
            Assert.Contains("Error while synching", Text("AlertDialog(Clone)/Message"));
            Do("AlertDialog(Clone) ButtonClicked Left");
            Assert.True(Shown("AlertDialog(Clone)/Left/Label"));
            UnityPlayerActivity.Online = true;
            Do("AlertDialog(Clone) ButtonClicked Left");
            Assert.False(Shown("AlertDialog(Clone)"));
        }

        [Fact]
        public void RefillCreditsTicketsResumesAndRetriesOnce()
        {
            Launch(signedIn: true);
            Do("Main Camera StartOverlayClick StartOverlay");
            // Watching the refill ad credits ten tickets, from the zero a fresh sign-up has, and
            // closes the refill menu.
            Assert.Contains("ad shown: unityads Refill", Printed(() => Do("RefillMenu WatchAds")));
            Assert.False(Shown("RefillMenu"));
            Assert.Equal(10, GlobalStatics.userTickets);
            Assert.Equal("10", Text("HUD/Balance"));
            // The first CloseAd shows the refill-close ad and leaves the panel with its Close
            // button. The second CloseAd removes the panel.
            Assert.Contains("ad shown: facebook RefillClose", Printed(() => Do("AdPanel CloseAd")));
            Assert.True(Shown("AdPanel/Close"));
            Do("AdPanel CloseAd");
            Assert.False(Shown("AdPanel"));

            Launch(signedIn: true);
            Do("Main Camera StartOverlayClick StartOverlay");
            // Under the bad key the ticket request fails and the alert says so. Left, pressed once
            // the real key is back, closes the alert and the refill menu, and the ten tickets
            // arrive.
            WithKey(BadKey, () => Do("RefillMenu WatchAds"));
            Assert.Contains("getting you more Tickets", Text("AlertDialog(Clone)/Message"));
            Do("AlertDialog(Clone) ButtonClicked Left");
            Assert.False(Shown("AlertDialog(Clone)"));
            Assert.False(Shown("RefillMenu"));
            Assert.Equal(10, GlobalStatics.userTickets);
        }

        [Fact]
        public void HelpMenuTabsOddsLinksAndResume()
        {
            Launch(signedIn: true, tickets: 10);
            Do("Main Camera OpenIngamHelpMenu");
            Assert.Equal("Overview", Text("HelpMenu(Clone)/Title"));
            Do("toggle Tabs/odds");
            Assert.Equal("Odds", Text("HelpMenu(Clone)/Title"));
            Assert.False(Shown("OverviewPage"));
            Assert.Equal("100k", Text("OddsPage/Content/Row10/Pays/Tickets"));
            // The odds label is padded with four leading spaces.
            Assert.Equal("    1:5.57", Text("OddsPage/Content/Row1/Odds"));
            // Level 3 shows rows only up to Row3, and the content height follows the row count: 59
            // × 3 + 4 = 181.
            Do("toggle OddsPage/Levels/3");
            Assert.Equal("16", Text("OddsPage/Content/Row3/Pays/Tickets"));
            Assert.Equal("    1:72.07", Text("OddsPage/Content/Row3/Odds"));
            Assert.False(Shown("OddsPage/Content/Row4"));
            Assert.Equal(59 * 3 + 4, ((RectTransform)Find("OddsPage/Content").transform).sizeDelta.y);
            Do("toggle Tabs/overview");
            Assert.Equal("Overview", Text("HelpMenu(Clone)/Title"));
            Assert.False(Shown("OddsPage"));

            // The links are checked through what the Java side prints when they are opened.
            var printed = Printed(() =>
            {
                Do("toggle Tabs/rewards");
                Do("HelpMenu(Clone) OpenRewardsPage");
                Do("HelpMenu(Clone) OpenFbPage");
                Do("HelpMenu(Clone) OpenStoreRateUs");
                Do("toggle Tabs/support");
                Do("HelpMenu(Clone) OpenContactEmail");
            });
            Assert.Contains("reward page shown", printed);
            Assert.Contains("open URL: https://facebook.com/Zentrova", printed);
            Assert.Contains("open URL: market://details?id=com.renvirex.zenvoto.aphone", printed);
            Assert.Contains("open URL: mailto:support@zentrova.example?subject=Keno%20Help%3a%20user%20%5b" + NativePlugin.GetUserID(), printed);
            // UpdateUserData takes "points@tickets", so "7@3" sets 7 points and 3 tickets.
            Do("HelpMenu(Clone) UpdateUserData 7@3");
            Assert.Equal((7, 3), (GlobalStatics.userPoints, GlobalStatics.userTickets));

            Do("HelpMenu(Clone) resumeGame");
            Assert.False(Shown("HelpMenu(Clone)"));
            Assert.True(Shown("StartOverlay"));
            Do("Main Camera OpenIngamHelpMenu");
            // The escape key closes the help menu, just as resumeGame does.
            Do("key escape");
            Assert.False(Shown("HelpMenu(Clone)"));
        }

        [Fact]
        public void AnnouncementShowsOnceWithItsImage()
        {
            Launch(signedIn: true, tickets: 10);
            Assert.Equal(64, Find("Announcement/Cover").GetComponent<Image>().sprite.texture.width);
            Assert.False(Shown("Announcement/Close"));
            // The Close button appears only after a delay, and 1.1 seconds of play brings it up.
            Engine.Run(1.1f);
            Assert.True(Shown("Announcement/Close"));
            Do("Announcement CloseBtnEvent");
            Assert.False(Shown("AnnouncementCanvas(Clone)"));

            // Opening help and resuming again does not bring the announcement back, so it is shown
            // once.
            Do("Main Camera OpenIngamHelpMenu");
            Do("HelpMenu(Clone) resumeGame");
            Assert.False(Shown("AnnouncementCanvas(Clone)"));
        }

        [Fact]
        public void SessionExpiryShowsLoginAndA401ReloadsLoading()
        {
            RoundTests.ReadyToLockIn();
            Do("Main Camera Lock_In");
            Do("AdPanel CloseAd");
            // Waits for the countdown to end, so the expiry arrives after the draw has started.
            Assert.True(Engine.RunUntil(() => !Shown("DrawCountdown"), 20f));
            // A Facebook login is set up first so the test can check that the expiry logs it out
            // too.
            FB.Init(null, null);
            FB.LogInWithReadPermissions(null, null);
            Engine.UnitySendMessage("Main Camera", "NeedLoginWindowUnity", "expired");
            Engine.Run(1f);
            Assert.True(Shown("Login(Clone)"));
            Assert.False(GlobalStatics.isLoggedIn);
            Assert.Equal("0", Text("HUD/Balance"));
            Assert.Empty(Picks());
            Assert.False(FB.IsLoggedIn);
            Assert.Empty(Engine.Errors);

            var game = RoundTests.ReadyToLockIn();
            // An access token the server does not recognise makes Lock_In's request fail. The game
            // then passes through LoadingScene back to GameScene, shows login, and leaves the Java
            // side signed out.
            typeof(UnityPlayerActivity).GetField("accessToken", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "unknown-token");
            Engine.Call(game, "Lock_In");
            Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "LoadingScene", 2f));
            Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "GameScene", 10f));
            Engine.Run(1f);
            Assert.True(Shown("Login(Clone)"));
            Assert.False(NativePlugin.IsLogged());
        }

        [Fact]
        public void BalanceUpdateFollowsTheServerButNotMidDraw()
        {
            RoundTests.ReadyToLockIn();
            // "70@4" sets 70 points and 4 tickets, and the HUD shows the tickets.
            Engine.UnitySendMessage("Main Camera", "UpdateUserData", "70@4");
            Engine.Run(0.1f);
            Assert.Equal("4", Text("HUD/Balance"));
            Assert.Equal(70, GlobalStatics.userPoints);
            // A points part that is not a number, "x", gives 0 points, while the tickets still
            // update to 5.
            Engine.UnitySendMessage("Main Camera", "UpdateUserData", "x@5");
            Engine.Run(0.1f);
            Assert.Equal((0, 5), (GlobalStatics.userPoints, GlobalStatics.userTickets));

            // Once Lock_In has taken the stake, balance updates are ignored during the draw, so
            // userTickets keeps its value.
            Do("Main Camera Lock_In");
            var tickets = GlobalStatics.userTickets;
            Engine.UnitySendMessage("Main Camera", "UpdateUserData", "1@1");
            Engine.Run(0.1f);
            Assert.Equal(tickets, GlobalStatics.userTickets);
        }

        [Fact]
        public void MenuOpensOnTheJavaSideAndQuitEndsTheProgram()
        {
            Launch(signedIn: true, tickets: 10);
            // Opening the menu only prints on the Java side. quitApp is recorded in
            // Engine.QuitRequested.
            Assert.Contains("native menu opened for Main Camera", Printed(() => Do("Main Camera OpenMenu")));
            Do("Main Camera quitApp");
            Assert.True(Engine.QuitRequested);
        }
    }
}
