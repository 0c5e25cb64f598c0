// The host's part of the game (what Unity's scene files and prefabs hold on the phone): builders of
// LoadingScene and GameScene and of the prefabs, with every object that the scripts' fields and
// GetChild indices reach and the Button and Toggle listeners that the scene binds. Art and sound
// are blank placeholders.
using UnityEngine;
using UnityEngine.UI;

namespace KenoHost
{
    public static class Scenes
    {
        /// <summary>
        /// Register must run before the first scene load, as Host.Launch does. The names given here
        /// are the strings that LoadingScene's controller and Host.Launch load and wait on, so
        /// renaming a scene means changing those too.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("LoadingScene", BuildLoadingScene);
            Engine.RegisterScene("GameScene", BuildGameScene);
        }

        #region Helpers
        /// <summary>
        /// Parents without keeping world position and then sets the active flag. Host.Find skips
        /// objects that are not active in the hierarchy, and Host.Show lists only active ones. A
        /// child created active under an inactive parent stays hidden until that parent is shown.
        /// </summary>
        static GameObject Obj(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// An empty default text keeps a label out of Host.Show until a script fills it, because
        /// Show drops empty text.
        /// </summary>
        static Text Label(string name, Transform parent, string text = "")
        {
            var label = Obj(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// With a label, the button gets a child named "Label", giving paths such as
        /// "HUD/Reset/Label". A null label adds no child. A button built inactive makes Host.Tap
        /// answer "no button ... on screen" until something shows it.
        /// </summary>
        static Button Btn(string name, Transform parent, string label = null, bool active = true)
        {
            var button = Obj(name, parent, active).AddComponent<Button>();
            if (label != null) Label("Label", button.transform, label);
            return button;
        }

        /// <summary>Binds the button's click to the target's method, as the scene does.</summary>
        static Button Calls(this Button button, Object target, string method, object argument = null)
        {
            // This binding is what Host.Tap matches with Binds. Once any button binds a method on
            // a target, typed commands can reach that method only through a shown, interactable
            // button, never by a direct call.
            button.onClick.Bind(target, method, argument);
            return button;
        }

        /// <summary>
        /// The button's own GameObject is the argument, so a handler bound on several buttons tells
        /// them apart by the object it receives. For example, "points" and "tickets" both call
        /// PlayGameCurrencySelected.
        /// </summary>
        static Button CallsWithItself(this Button button, Object target, string method) => button.Calls(target, method, button.gameObject);

        static Toggle Tgl(string name, Transform parent, Object target, string method, bool on = false)
        {
            // The toggle takes its parent's ToggleGroup, or none when the parent has no group, as
            // the HUD has none.
            var go = Obj(name, parent);
            var toggle = go.AddComponent<Toggle>();
            // isOn is set before the listener is bound, so the starting state calls nothing on the
            // target.
            toggle.isOn = on;
            toggle.group = parent.GetComponent<ToggleGroup>();
            // The listener gets the toggle's object, whose name ("overview", "7") identifies the
            // tab or level.
            toggle.onValueChanged.Bind(target, method, go);
            return toggle;
        }

        /// <summary>
        /// A placeholder sprite that carries only a name.
        /// </summary>
        static Sprite Art(string name) => new Sprite { name = name };

        static Sprite[] RankArt()
        {
            // Six sprites, rank0 to rank5. Each call builds a new array, so every holder of rank
            // art gets its own set.
            var sprites = new Sprite[6];
            for (int i = 0; i < sprites.Length; i++) sprites[i] = Art("rank" + i);
            return sprites;
        }

        /// <summary>Ten rows of the odds and bonus tables: hits, then pays (tickets at child 0, points at child 4), then a third column.</summary>
        static RectTransform OddsRows(Transform parent, bool bonusColumns)
        {
            // Row i sits at child index i - 1 of Content. Inside each row, Hits is child 0, Pays
            // is child 1, and Bonus or Odds is child 2.
            var content = (RectTransform)Obj("Content", parent).transform;
            for (int i = 1; i <= 10; i++)
            {
                var row = Obj("Row" + i, content);
                Label("Hits", row.transform);
                PaysColumn("Pays", row.transform);
                if (bonusColumns) PaysColumn("Bonus", row.transform); else Label("Odds", row.transform);
            }
            return content;
        }

        static void PaysColumn(string name, Transform row)
        {
            // The child order is fixed: Tickets 0, TicketIcon 1, And 2, PointIcon 3, Points 4.
            // Scripts reach these by index, so inserting a child shifts every later one.
            var pays = Obj(name, row);
            Label("Tickets", pays.transform);
            Obj("TicketIcon", pays.transform);
            Obj("And", pays.transform);
            Obj("PointIcon", pays.transform);
            Label("Points", pays.transform);
        }
        #endregion

        #region LoadingScene
        static void BuildLoadingScene()
        {
            // The music manager and its AudioSource share one object, and the two clips are blank
            // placeholders.
            var music = new GameObject("MusicManager");
            var manager = music.AddComponent<MusicManager>();
            manager.audioSource = music.AddComponent<AudioSource>();
            manager.MenuMusic = new AudioClip { name = "MenuMusic" };
            manager.GameMusic = new AudioClip { name = "GameMusic" };

            // LoadingController's Start begins the chain of downloads that ends by loading
            // GameScene.
            new GameObject("Loading").AddComponent<LoadingController>();
        }
        #endregion

        #region GameScene
        static void BuildGameScene()
        {
            // GameController lives on the camera. Every field wired below is set on it before the
            // scene's scripts run.
            var cam = new GameObject("Main Camera");
            cam.AddComponent<Camera>();
            cam.AddComponent<AudioSource>();
            var game = cam.AddComponent<GameController>();
            var canvas = new GameObject("Canvas").transform;
            // One alert dialog prefab is shared by the refill menu and the game controller.
            var alertPrefab = AlertDialogPrefab();

            // Board
            var grid = Obj("NumberGrid", canvas);
            ((RectTransform)grid.transform).sizeDelta = new Vector2(800, 640);
            grid.AddComponent<GridLayoutGroup>();
            var gridHandler = grid.AddComponent<NumberGridHandler>();
            // numberSelect is the grid's own RectTransform, the same object that carries the
            // GridLayoutGroup.
            gridHandler.numberSelect = (RectTransform)grid.transform;
            gridHandler.numberPrefab = NumberPrefab();
            // Three breaking prefabs, BreakingNumber1 to BreakingNumber3, that differ only in
            // name. Each carries a DestroyNumFragments.
            gridHandler.breakingNumberPrefab = new[] { BreakingPrefab(1), BreakingPrefab(2), BreakingPrefab(3) };
            gridHandler.greenBG = Art("green");
            gridHandler.goldBG = Art("gold");
            game.numGridHandler = gridHandler;

            // The ball starts inactive.
            var ball = Obj("KenoBall", canvas, false);
            ball.AddComponent<KenoBallController>();
            game.kenoBall = ball;

            // Result screen
            var result = Obj("ResultScreen", canvas, false).AddComponent<ResultController>();
            // Claim and Try again both call ClaimPrize, so "game ClaimPrize" goes through
            // whichever is shown and interactable first. If only TryAgain is active, the tap
            // clicks TryAgain.
            result.ticketsClaimButton = Btn("ClaimPrize", result.transform, "Claim").Calls(game, "ClaimPrize").gameObject;
            result.ticketsTryAgainButton = Btn("TryAgain", result.transform, "Try again").Calls(game, "ClaimPrize").gameObject;
            result.drawNumGrid = (RectTransform)Obj("DrawNumbers", result.transform).transform;
            // Twenty draw slots, Ball1 to Ball20, and below them ten picks. Their Number labels
            // have no Toggle parent, so Host.Show lists them once filled.
            for (int i = 1; i <= 20; i++) Label("Number", Obj("Ball" + i, result.drawNumGrid).transform);
            result.userNumGrid = (RectTransform)Obj("UserNumbers", result.transform).transform;
            for (int i = 1; i <= 10; i++)
            {
                var pick = Obj("Pick" + i, result.userNumGrid);
                pick.AddComponent<Image>();
                Label("Number", pick.transform);
            }
            result.ticketscongratsPointsText = Label("Headline", result.transform);
            result.ticketsyouWonPointsText = Label("YouWonPoints", result.transform);
            result.youWonText = Label("YouWon", result.transform);
            result.wonTicketsText = Label("WonTickets", result.transform);
            result.ticketicon = Obj("TicketIcon", result.transform);
            result.wonPointsText = Label("WonPoints", result.transform);
            result.pointicon = Obj("PointIcon", result.transform);
            result.tryAgainText = Label("TryAgainText", result.transform);
            result.drawingID = Label("DrawID", result.transform);
            // The result screen shares the grid handler's sprites rather than making its own.
            result.greenBG = gridHandler.greenBG;
            result.goldBG = gridHandler.goldBG;
            game.resultController = result;

            // Ad panel and refill screen
            var ad = Obj("AdPanel", canvas, false).AddComponent<AdHandler>();
            // AdHandler.InitWaterfall hides this button until EnableCloseButton runs. Until then,
            // a CloseAd command on the shown panel answers "no button for CloseAd on screen".
            ad.closeButton = Btn("Close", ad.transform, "X").Calls(ad, "CloseAd").gameObject;
            game.adHandler = ad;

            var refill = Obj("RefillMenu", canvas, false).AddComponent<RefillMenuHandler>();
            refill.adhandler = ad;
            refill.alertDialogPrefab = alertPrefab;
            refill.ticketValue = Label("TicketValue", refill.transform);
            // The close button starts hidden and is bound to the panel's SetActive(false).
            // Host.Tap searches inactive objects for SetActive, and the typed argument must equal
            // the bound one, so the command is "RefillMenu SetActive false".
            refill.closeButton = Btn("Close", refill.transform, "X", false).Calls(refill.gameObject, "SetActive", false).gameObject;
            Btn("WatchAds", refill.transform, "Watch an ad for tickets").Calls(refill, "WatchAds");
            game.refillMenuPanel = refill.gameObject;

            // Panels of the game canvas
            var currency = Obj("CurrencySelector", canvas, false);
            // The currency selector starts hidden, and its point and ticket sides mirror each
            // other.
            game.currencySelectorPanel = currency;
            game.pointsValueText = Label("PointsValue", currency.transform);
            game.pointsLoginBtn = Btn("PointsLogin", currency.transform, "Log in").Calls(game, "OpenLoginPage").gameObject;
            game.pointsPlayNowBtn = Btn("points", currency.transform, "Play points").CallsWithItself(game, "PlayGameCurrencySelected").gameObject;
            game.pointsLoginToEarnText = Label("PointsLoginToEarn", currency.transform, "Log in to earn points").gameObject;
            // Both refill buttons open the same panel. "RefillMenu SetActive true" goes through
            // PointsRefill when it is shown and interactable, otherwise through TicketsRefill.
            game.pointsRefillBtn = Btn("PointsRefill", currency.transform, "Refill").Calls(refill.gameObject, "SetActive", true).gameObject;
            game.ticketsValueText = Label("TicketsValue", currency.transform);
            game.ticketsLoginBtn = Btn("TicketsLogin", currency.transform, "Log in").Calls(game, "OpenLoginPage").gameObject;
            game.ticketsPlayNowBtn = Btn("tickets", currency.transform, "Play tickets").CallsWithItself(game, "PlayGameCurrencySelected").gameObject;
            game.ticketsLoginToEarnText = Label("TicketsLoginToEarn", currency.transform, "Log in to earn tickets").gameObject;
            game.ticketsRefillBtn = Btn("TicketsRefill", currency.transform, "Refill").Calls(refill.gameObject, "SetActive", true).gameObject;

            game.startOverlayPanel = Obj("StartOverlay", canvas, false);
            // The whole overlay is the button and passes itself to StartOverlayClick, so a tap on
            // "StartOverlay" reaches it.
            game.startOverlayPanel.AddComponent<Button>().Calls(game, "StartOverlayClick", game.startOverlayPanel);
            Label("Hint", game.startOverlayPanel.transform, "Tap to start");

            game.gameOddsWithData = Obj("GameOdds", canvas, false);
            Label("Title", game.gameOddsWithData.transform, "Hits   Tickets   Points");
            var hits = Obj("Hits", game.gameOddsWithData.transform);
            // Eleven rows, Row0 to Row10, one for each count of hits from 0 to 10. Their Pays
            // holds Tickets 0, PointIcon 1, Points 2, with no TicketIcon or And, unlike
            // PaysColumn.
            for (int i = 0; i <= 10; i++)
            {
                var row = Obj("Row" + i, hits.transform);
                Label("Hits", row.transform);
                var pays = Obj("Pays", row.transform);
                Label("Tickets", pays.transform);
                Obj("PointIcon", pays.transform);
                Label("Points", pays.transform);
            }
            // The empty odds hint starts active, while GameOdds starts hidden.
            game.gameOddsEmpty = Obj("GameOddsEmpty", canvas);
            Label("Hint", game.gameOddsEmpty.transform, "Pick up to 10 numbers");

            game.drawCountdown = Obj("DrawCountdown", canvas, false);
            Label("Title", game.drawCountdown.transform, "Draw in");
            Label("Count", game.drawCountdown.transform);

            game.hotColdPanel = Obj("HotCold", canvas);
            foreach (var side in new[] { "Hot", "Cold" })
            {
                var column = Obj(side, game.hotColdPanel.transform);
                // Cells are named 1 to 5 in both columns, so commands must name them by path end,
                // such as "Hot/3" or "Cold/3".
                for (int i = 1; i <= 5; i++) Label("Number", Obj("" + i, column.transform).transform);
            }

            // HUD
            var hud = Obj("HUD", canvas).transform;
            // The currency toggle starts on and is in no group, so tapping it only flips its own
            // state.
            game.currencyToggle = Tgl("CurrencyToggle", hud, game, "CurrencyToggle", true).gameObject;
            game.quickPLayBTN = Btn("QuickPlay", hud, "Quick play").Calls(game, "Quick_Play");
            game.resetBTN = Btn("Reset", hud, "Reset").Calls(game, "Reset_Game");
            game.lockInBTN = Btn("LockIn", hud, "Lock in").Calls(game, "Lock_In");
            // The bet arrows bind the strings "left" and "right", so typed commands are "game
            // UpdateBet left" and "game UpdateBet right".
            game.leftBetButton = Btn("BetLeft", hud, "<").Calls(game, "UpdateBet", "left");
            game.rightBetButton = Btn("BetRight", hud, ">").Calls(game, "UpdateBet", "right");
            game.betBtnBG = Obj("BetBG", hud).AddComponent<Image>();
            game.betBtnText = Label("Bet", hud, "1");
            game.currencyIcon = Obj("CurrencyIcon", hud).AddComponent<Image>();
            game.currencyValueText = Label("Balance", hud);
            game.helpBtn = Btn("Help", hud, "?").Calls(game, "OpenIngamHelpMenu");
            game.menuBTN = Btn("Menu", hud, "Menu").Calls(game, "OpenMenu");
            // The Bonus button gets no listener here. BuildBonus binds it once the bonus screen
            // exists.
            game.bonusBTN = Btn("Bonus", hud, "Bonus");
            game.betBtnBgEnabled = Art("betEnabled");
            game.betBtnBgDisabled = Art("betDisabled");
            game.pointsCurrencyIcon = Art("points");
            game.ticketsCurrencyIcon = Art("tickets");

            var marquee = Obj("WinnersMarquee", hud, false).AddComponent<TextMarquee>();
            marquee.textForMarquee = Label("Text", marquee.transform);
            game.recentWinnersMarqueeHUD = marquee;

            // The bonus overlay, HUD and screen are built before the recent winners screen.
            BuildBonus(canvas, game.bonusBTN);
            var winners = Obj("RecentWinners", canvas, false).AddComponent<RecentWinnersScreen>();
            winners.recentWinnersViewContent = Obj("Content", winners.transform);
            // Ten winner rows, each with Name, TicketIcon, Tickets and Points.
            for (int i = 1; i <= 10; i++)
            {
                var row = Obj("Winner" + i, winners.recentWinnersViewContent.transform);
                Label("Name", row.transform);
                Obj("TicketIcon", row.transform);
                Label("Tickets", row.transform);
                Label("Points", row.transform);
            }

            game.numberSelectSFX = new AudioClip { name = "select" };
            game.ballLaunched = new AudioClip { name = "launch" };
            game.ballHitNonUserNumber = new AudioClip { name = "miss" };
            game.ballHitUserNumber = new AudioClip { name = "hit" };
            game.wonPoints = new AudioClip { name = "won" };

            // The prefabs are built once and stored for the controller to instantiate later.
            game.announcementPrefab = AnnouncementPrefab();
            game.alertDialogPrefab = alertPrefab;
            game.helpMenuPrefab = HelpMenuPrefab();
            game.loginPrefab = LoginPrefab();
        }

        static void BuildBonus(Transform canvas, Button bonusButton)
        {
            // The overlay starts hidden. Its Animator and Rank image come first, and the
            // transition gets its own rank art.
            var overlay = Obj("RankUpgradeOverlay", canvas, false);
            overlay.AddComponent<Animator>();
            Obj("Rank", overlay.transform).AddComponent<Image>();
            var transition = overlay.AddComponent<RankUpgradeTransition>();
            transition.rankNumImages = RankArt();

            // The bonus HUD starts active. Countdown, Rank, Progress and Glow are its children,
            // with Glow hidden.
            var bonus = Obj("BonusHUD", canvas).AddComponent<BonusManager>();
            bonus.countdownTimer = Label("Countdown", bonus.transform);
            var rank = Obj("Rank", bonus.transform);
            bonus.rankImage = rank.AddComponent<Image>();
            bonus.rankImageAnimator = rank.AddComponent<Animator>();
            bonus.rankProgress = Obj("Progress", bonus.transform).AddComponent<Slider>();
            bonus.rankImageGlowEffect = Obj("Glow", bonus.transform, false);
            bonus.rankUpgradeOverlay = overlay;
            bonus.rankNumImages = RankArt();

            var screen = Obj("BonusScreen", canvas, false);
            // This binding opens the screen: "BonusScreen SetActive true" goes through the HUD's
            // Bonus button.
            bonusButton.Calls(screen, "SetActive", true);
            var handler = screen.AddComponent<BonusScreenHandler>();
            handler.countdownTimer = Label("Countdown", screen.transform);
            handler.rankImageCurrent = Obj("RankNow", screen.transform).AddComponent<Image>();
            handler.rankImageNext = Obj("RankNext", screen.transform).AddComponent<Image>();
            handler.rankProgress = Obj("Progress", screen.transform).AddComponent<Slider>();
            handler.rankNumImages = RankArt();
            var levels = Obj("Levels", screen.transform).AddComponent<ToggleGroup>().transform;
            // Ten level toggles share the Levels group, and only level 10 starts on.
            for (int i = 1; i <= 10; i++) Tgl("" + i, levels, handler, "OnOddsTabToggle", i == 10);
            handler.oddsViewContent = OddsRows(screen.transform, true).gameObject;
        }
        #endregion

        #region Prefabs
        static GameObject NumberPrefab()
        {
            // The Toggle sits on the root, with Background at child 0 and Label at child 1.
            // Host.Show leaves out this Label because its parent has a Toggle, and shows "[on]"
            // for selected numbers instead. No listener is bound here.
            var number = Engine.NewPrefab("Number");
            number.AddComponent<Toggle>();
            number.AddComponent<Image>();
            Obj("Background", number.transform).AddComponent<Image>();
            Label("Label", number.transform);
            return number;
        }

        static GameObject BreakingPrefab(int kind)
        {
            // The kind number only changes the prefab's name.
            var pieces = Engine.NewPrefab("BreakingNumber" + kind);
            pieces.AddComponent<DestroyNumFragments>();
            return pieces;
        }

        static GameObject AlertDialogPrefab()
        {
            // Title and Message start empty.
            var root = Engine.NewPrefab("AlertDialog");
            var dialog = root.AddComponent<AlertDialog>();
            dialog.titleText = Label("Title", root.transform);
            dialog.descriptionText = Label("Message", root.transform);
            // All three buttons start hidden with empty labels, and each passes itself to
            // ButtonClicked so the dialog knows which one was pressed. A Spinner, also hidden,
            // sits under Left.
            dialog.buttonLeftGO = Btn("Left", root.transform, "", false).CallsWithItself(dialog, "ButtonClicked").gameObject;
            Obj("Spinner", dialog.buttonLeftGO.transform, false);
            dialog.buttonRightGO = Btn("Right", root.transform, "", false).CallsWithItself(dialog, "ButtonClicked").gameObject;
            dialog.buttonCenterGO = Btn("Center", root.transform, "", false).CallsWithItself(dialog, "ButtonClicked").gameObject;
            return root;
        }

        static GameObject AnnouncementPrefab()
        {
            // The handler sits on the child "Announcement", not on the prefab's root, and its
            // close button starts hidden.
            var canvas = Engine.NewPrefab("AnnouncementCanvas");
            var handler = Obj("Announcement", canvas.transform).AddComponent<AnnouncementHandler>();
            handler.coverImage = Obj("Cover", handler.transform).AddComponent<Image>();
            handler.closeBtn = Btn("Close", handler.transform, "X", false).Calls(handler, "CloseBtnEvent").gameObject;
            return canvas;
        }

        static GameObject HelpMenuPrefab()
        {
            var root = Engine.NewPrefab("HelpMenu");
            var menu = root.AddComponent<MenuController>();
            menu.page_title = Label("Title", root.transform).gameObject;
            var tabs = Obj("Tabs", root.transform).AddComponent<ToggleGroup>().transform;
            // Four tabs share one group, with overview on. OnTabChange receives the toggle, whose
            // name is the tab.
            foreach (var tab in new[] { "overview", "odds", "rewards", "support" }) Tgl(tab, tabs, menu, "OnTabChange", tab == "overview");
            menu.page_overview = Obj("OverviewPage", root.transform);
            Label("Text", menu.page_overview.transform, "Pick up to 10 numbers, lock in, and watch 20 balls drawn.");
            menu.page_odds = Obj("OddsPage", root.transform);
            var levels = Obj("Levels", menu.page_odds.transform).AddComponent<ToggleGroup>().transform;
            // The help menu's odds page repeats the Levels toggles, with 10 on. Its rows end in an
            // Odds label instead of a Bonus column.
            for (int i = 1; i <= 10; i++) Tgl("" + i, levels, menu, "OnOddsTabToggle", i == 10);
            menu.oddsViewContent = OddsRows(menu.page_odds.transform, false).gameObject;
            menu.page_rewards = Obj("RewardsPage", root.transform);
            Btn("Rewards", menu.page_rewards.transform, "Rewards").Calls(menu, "OpenRewardsPage");
            menu.page_support = Obj("SupportPage", root.transform);
            Btn("Contact", menu.page_support.transform, "Contact us").Calls(menu, "OpenContactEmail");
            // Resume sits on the root, so it is reachable from every page.
            Btn("Resume", root.transform, "Resume").Calls(menu, "resumeGame");
            return root;
        }

        static GameObject LoginPrefab()
        {
            var root = Engine.NewPrefab("Login");
            var login = root.AddComponent<LoginHandler>();
            login.facebookLoginPage = Obj("FacebookPage", root.transform);
            login.FBLoginButton = Btn("FBLogin", login.facebookLoginPage.transform, "Log in with Facebook").Calls(login, "FBLogin");
            // The two page-switch buttons pass themselves, so changeLoginPage tells
            // "changeloginwithemail" from "changeloginwithFB" by name.
            Btn("changeloginwithemail", login.facebookLoginPage.transform, "Use e-mail").CallsWithItself(login, "changeLoginPage");

            login.emailLoginPage = Obj("EmailPage", root.transform);
            var page = login.emailLoginPage.transform;
            Btn("changeloginwithFB", page, "Use Facebook").CallsWithItself(login, "changeLoginPage");
            login.loginTab = Btn("logintab", page, "Log in").CallsWithItself(login, "ToggleLoginRegister");
            login.signupTab = Btn("signuptab", page, "Sign up").CallsWithItself(login, "ToggleLoginRegister");
            login.loginSubTitle = Label("Subtitle", page);
            // The input fields are stored in no field. They are filled with Host's type command by
            // name, such as "type emailinput some text".
            Obj("emailinput", page).AddComponent<InputField>();
            Obj("passinput", page).AddComponent<InputField>();
            login.loginPanel = Obj("LoginPanel", page);
            Btn("EmailPassLogin", login.loginPanel.transform, "Log in").Calls(login, "EmailPassLogin");
            Btn("forgotPassword", login.loginPanel.transform, "Forgot password?").Calls(login, "forgotPassword");
            // The register button starts hidden while the login panel is shown.
            login.registerButton = Btn("EmailPassRegister", page, "Register", false).Calls(login, "EmailPassRegister").gameObject;

            // Terms, Privacy and Skip sit on the root, outside both pages.
            Btn("tnc", root.transform, "Terms").Calls(login, "tncButtonClick");
            Btn("privacy", root.transform, "Privacy").Calls(login, "privacyButtonClick");
            Btn("skip", root.transform, "Skip").Calls(login, "skipLogin");
            return root;
        }
        #endregion
    }
}
