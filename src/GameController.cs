/*
 * Runs one keno round: the player picks up to ten of the board's numbers, locks them in with a bet
 * in tickets or points, and then watches twenty drawn balls land on the grid before a result
 * screen appears. The number grid reports toggles to number_toggled, which keeps
 * userSelectedNumbers and refreshes the odds panel. Lock_In charges the bet, starts an
 * interstitial ad and sends the picks to the server at the same time. Whichever of the ad close
 * and the server reply comes second starts the countdown. The countdown sets a flag, and Update
 * then animates the balls one per landing until ShowResult runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

using System.Linq;
using System.Security;
using Random = UnityEngine.Random;

using SimpleJSON;

public class GameController : MonoBehaviour
{
    #region Member Variables 📝
    //delare all static gameobject and other reference here
    private KenoBallController kenoBallCntlr;

    public NumberGridHandler numGridHandler;
    public ResultController resultController;
    public AdHandler adHandler;

    public TextMarquee recentWinnersMarqueeHUD;

    private AudioSource _audioSource;

    public GameObject kenoBall;

    [Header("Game Canvas:")]
    public GameObject currencySelectorPanel;
    public GameObject startOverlayPanel;
    public GameObject refillMenuPanel;
    public GameObject gameOddsWithData;
    public GameObject gameOddsEmpty;
    public GameObject drawCountdown;
    public GameObject hotColdPanel;


    [Header("UI Elements:")]
    public GameObject currencyToggle;                //Toggle game object used to spoof 2 btn objects

    [Header("Currency Selection:")]
    public GameObject pointsLoginBtn;
    public GameObject pointsPlayNowBtn;
    public GameObject pointsLoginToEarnText;
    public GameObject pointsRefillBtn;

    public GameObject ticketsPlayNowBtn;
    public GameObject ticketsLoginBtn;
    public GameObject ticketsLoginToEarnText;
    public GameObject ticketsRefillBtn;

    [Header("Gameplay UI:")]
    public Button quickPLayBTN;               //the btns whose visual property need to change
    public Button resetBTN;
    public Button lockInBTN;
    public Button leftBetButton;
    public Button rightBetButton;
    public Image betBtnBG;
    public Text betBtnText;
    public Text pointsValueText;
    public Text ticketsValueText;
    public Image currencyIcon;
    public Text currencyValueText;
    public Button helpBtn;
    public Button menuBTN;
    public Button bonusBTN;

    [Header("Sprite Image:")]
    public Sprite betBtnBgEnabled;
    public Sprite betBtnBgDisabled;
    public Sprite pointsCurrencyIcon;
    public Sprite ticketsCurrencyIcon;

    [Header("Audio files:")]
    public AudioClip numberSelectSFX;
    public AudioClip ballLaunched;
    public AudioClip ballHitNonUserNumber;
    public AudioClip ballHitUserNumber;
    public AudioClip wonPoints;

    [Header("Prefabs:")]
    public GameObject announcementPrefab;
    public GameObject alertDialogPrefab;
    public GameObject helpMenuPrefab;
    public GameObject loginPrefab;

    //state variable to maintain states b/w coroutine
    private bool haveUserWonPrize;
    /// <summary>
    /// Handshake code for a server reply that arrived while the ad was still open: 0 means none
    /// pending, 1 means the draw succeeded and waits for the ad to close, 2 means the request
    /// failed and the error dialog waits for the ad to close.
    /// </summary>
    private int boardAPIResponseWith;
    /// <summary>
    /// While true, Update animates one ball per landing through the drawn numbers; cleared after
    /// the twentieth ball or by ResetKenoBoard.
    /// </summary>
    private bool _showBallAnimToFillDraw;
    /// <summary>
    /// Set around grid changes made by code, so that number_toggled ignores the toggle events those
    /// changes raise.
    /// </summary>
    private bool ignoreNumberToggles;
    /// <summary>
    /// Index into drawSelectedNumbers of the ball currently flying or about to launch, from 0 up to
    /// 20.
    /// </summary>
    private int currentDrawNumberAnimating;

    /// <summary>
    /// Real-time stamps taken at lock-in and when both the ad and the server reply are done; their
    /// difference shortens the pre-draw countdown.
    /// </summary>
    private float timeAtGameStart;
    private float timeAtDrawResponseRecieved;

    private List<int> userSelectedNumbers = new List<int>();                    //all the number user choose
    private List<int> drawSelectedNumbers = new List<int>();                    //all the number of keno ball
    private List<int> hitNumbers = new List<int>();                             //all the number matching user choosed numbers
    private List<int> userSelectedNumbersRetained = new List<int>();            //user previous selections retained for next game (on start screen)

    /// <summary>
    /// Passed to the grid at start-up and reshuffled by Quick_Play, which reads one entry from each
    /// block of eight.
    /// </summary>
    private int[] RandomNumberSet = new int[80];
    /// <summary>
    /// Current bet per game, kept between 1 and betMaxPossible by UpdateBet and carried over to the
    /// next round where the balance allows.
    /// </summary>
    private int betCount = 1;
    /// <summary>
    /// Upper bound for betCount: the balance of the relevant currency, capped at 10.
    /// </summary>
    private int betMaxPossible = 10;
    /// <summary>
    /// Either "points", "tickets" or empty; any value other than "points" is treated as tickets
    /// when showing and charging the balance.
    /// </summary>
    private string currencySelected = string.Empty;
    /// <summary>
    /// The alert currently on screen, if any; the server callbacks use it to stop its spinner or
    /// close it once a retry succeeds.
    /// </summary>
    private AlertDialog alertDialogScript;

    //setup for game start
    private bool isStartGameInstructShown = false;
    /// <summary>
    /// While true, UpdateGameOddsWindow returns at once, so many programmatic selections cause one
    /// odds refresh and one sound instead of one each.
    /// </summary>
    private bool quickPlayInProgress;
    /// <summary>
    /// Raised while code sets the currency toggle, so the toggle's change event does not reach
    /// CurrencyToggle and reopen the currency selector.
    /// </summary>
    private bool setCurrencyToggleDynamically;

    //adhandler setup 
    private bool adClosed;
    /// <summary>
    /// Records that one failed submission has already been retried; a second failure is reported to
    /// the user instead of retried again.
    /// </summary>
    private bool gotboardAPIError;

    //fonts color
    private Color pointsTextColor = GameConstants.pointsGreenColor;
    private Color ticketsTextColor = GameConstants.ticketsBlueColor;

    #endregion

    #region MonoBehaviour Methods

    void Awake()
    {
        //fetch gameobjs and set inital configs
        _audioSource = GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
        // All overlay panels start hidden, and the odds panel starts empty until a number is
        // picked.
        currencySelectorPanel.SetActive(false);
        startOverlayPanel.SetActive(false);

        //set game panel states as per user entry
        gameOddsEmpty.SetActive(true);
        gameOddsWithData.SetActive(false);
        drawCountdown.SetActive(false);

        isStartGameInstructShown = false;

        //last modified variables
        if (GlobalStatics.isLoggedIn)
        {
            // A logged-in player's first launch opens the help menu instead of the game; the flag
            // is saved immediately so the help menu is not forced again on later launches.
            if (PlayerPrefs.GetInt(GameConstants.kIsFirstLaunchPref, 0) == 0)
            {
                PlayerPrefs.SetInt(GameConstants.kIsFirstLaunchPref, 1);
                PlayerPrefs.Save();
                OpenIngamHelpMenu();
            }
            else
            {
                StartGame();
            }
        }
        else
        {
            // Without a login, only the login screen is created here; the game itself is not
            // started.
            Instantiate(loginPrefab);
        }

        // initialize the number board with the required method 
        numGridHandler.initNumberGrid(number_toggled, RandomNumberSet);

        //fetch the vars with reference
        kenoBallCntlr = kenoBall.GetComponent<KenoBallController>();

        // The HUD balance and the hot and cold panels are filled a moment later rather than in
        // this frame.
        Invoke("SetCurrencyValueAndIconOnHUD", 0.1f);
        Invoke("SetHotColdNumbers", 0.5f);

        // The recent-winners ticker runs only when there is text longer than one character.
        if (!string.IsNullOrEmpty(GlobalStatics.recentwinnersscrollablestring)
            && GlobalStatics.recentwinnersscrollablestring.Length > 1)
        {
            recentWinnersMarqueeHUD.StartMarquee(GlobalStatics.recentwinnersscrollablestring);
        }
    }

    
    // Update is called once per frame
    void Update()
    {
        //show animation of balls on the number to represent draw
        if (_showBallAnimToFillDraw)
        {
            // Launch step: with no ball in flight, play the launch sound and send the ball to the
            // grid cell of the current drawn number.
            if (!kenoBallCntlr.IsAnimating)
            {
                //play ball Launch sound
                _audioSource.PlayOneShot(ballLaunched);

                GameObject drawnNumber = numGridHandler.getNumberGameObject(drawSelectedNumbers[currentDrawNumberAnimating]);
                kenoBallCntlr.StartAnimation(drawnNumber.transform.position);
            }
            else if (kenoBallCntlr.BallReachedDestination)
            {
                int drawSelectedNumber = drawSelectedNumbers[currentDrawNumberAnimating];
                bool userHit = hitNumbers.Contains(drawSelectedNumber);

                //play sfx based on balls hitting different numbers
                if (userHit)
                {
                    _audioSource.PlayOneShot(ballHitUserNumber);
                }
                else
                {
                    _audioSource.PlayOneShot(ballHitNonUserNumber);
                }

                // toggle off the button so that call back will not hit with ball toggling button
                ignoreNumberToggles = true;

                // change the color of the button
                numGridHandler.UpdateNumberBgForDraw(drawSelectedNumber, userHit);

                ignoreNumberToggles = false;

                kenoBallCntlr.ResetKenoBall();
                currentDrawNumberAnimating++;
            }

            //if all the draws have animated show result
            if (currentDrawNumberAnimating == 20)
            {
                _showBallAnimToFillDraw = false;
                currentDrawNumberAnimating = 0;
                Invoke("ShowResult", 1f);
            }
        }


    }

    #endregion

    #region Business Logic Methods

    public void OpenMenu()
    {
        // Passes this object's name to the native layer, presumably so it can send its callbacks
        // back here.
        NativePlugin.OpenMenuNative(gameObject.name);
    }

    public void OpenIngamHelpMenu()
    {
        Instantiate(helpMenuPrefab);
    }

    /// <summary>
    /// Prepares the board for a new round and is called again after each round ends. The first call
    /// of a session only shows the start overlay, which then handles the rest through
    /// StartOverlayClick. Later calls either open the refill panel when no tickets remain or
    /// restore the previous picks and bet.
    /// </summary>
    public void StartGame()
    {
        NativePlugin.SetGameObjectNative(gameObject.name);

        if (isStartGameInstructShown)
        {
            //if user has 0 tickets display the refill Screen
            if (GlobalStatics.userTickets <= 0)
            {
                refillMenuPanel.SetActive(true);
            }
            else
            {
                // Restores the last round's picks one toggle at a time, then drops the retained
                // list so the same picks are not restored twice; Lock_In builds a new one.
                if (userSelectedNumbersRetained != null)    //re-selects the selections user had in previous game
                {
                    quickPlayInProgress = true;
                    foreach (int number in userSelectedNumbersRetained)
                    {
                        numGridHandler.SetNumberToggleToOn(number);
                    }
                    quickPlayInProgress = false;

                    if (userSelectedNumbersRetained != null)
                    {
                        userSelectedNumbersRetained.Clear();
                    }
                    userSelectedNumbersRetained = null;
                }


                //set default game params to next play
                betMaxPossible = GlobalStatics.userTickets;     //user bet limit reset to max possible
                // Bet limit example: 37 tickets gives a limit of 10, 4 tickets a limit of 4, and a
                // carried-over bet of 7 then drops to 4.
                if (betMaxPossible > 10)
                {
                    betMaxPossible = 10;
                }

                //if bet value has some value retain that to next game if possible
                if (betCount > betMaxPossible)
                {
                    betCount = betMaxPossible;
                }

                betBtnText.text = "" + betCount;

                UpdateGameOddsWindow();
            }
        }
        else
        {
            isStartGameInstructShown = true;
            startOverlayPanel.SetActive(true);
        }

        //set default currency and other HUD elements
        currencySelected = "tickets";

        if (GlobalStatics.announcementJson != null)
        {
            // The announcement is identified by its image file name joined with its expiration
            // text, and is shown only when that key differs from the last one saved, so each
            // announcement appears once.
            string tempString = Path.GetFileName((string)GlobalStatics.announcementJson["default_image"]) + (string)GlobalStatics.announcementJson["expiration_date"];

            if (tempString != PlayerPrefs.GetString(GameConstants.kAnnouncementGM_ShownPref, string.Empty))
            {
                PlayerPrefs.SetString(GameConstants.kAnnouncementGM_ShownPref, tempString);
                Instantiate(announcementPrefab);
            }
        }

        SetCurrencyValueAndIconOnHUD();
    }

    /// <summary>
    /// Opens the currency selector and clears the current choice. For a logged-in user, each
    /// currency shows Play Now when its balance is above zero and Refill otherwise. A guest sees
    /// the login prompts for both currencies.
    /// </summary>
    public void ShowCurrencyScreen()
    {
        currencySelectorPanel.SetActive(true);
        currencySelected = string.Empty;

        if (GlobalStatics.isLoggedIn)
        {
            ticketsLoginBtn.SetActive(false);
            if (GlobalStatics.userTickets > 0)
            {
                ticketsPlayNowBtn.SetActive(true);
                ticketsRefillBtn.SetActive(false);
            }
            else
            {
                ticketsPlayNowBtn.SetActive(false);
                ticketsRefillBtn.SetActive(true);
            }
            ticketsLoginToEarnText.SetActive(false);
            ticketsValueText.text = "" + GlobalStatics.userTickets;

            pointsLoginBtn.SetActive(false);
            if (GlobalStatics.userPoints > 0)
            {
                pointsPlayNowBtn.SetActive(true);
                pointsRefillBtn.SetActive(false);
            }
            else
            {
                pointsPlayNowBtn.SetActive(false);
                pointsRefillBtn.SetActive(true);
            }
            pointsLoginToEarnText.SetActive(false);
            pointsValueText.text = "" + GlobalStatics.userPoints;
        }
        else
        {
            ticketsPlayNowBtn.SetActive(false);
            ticketsLoginBtn.SetActive(true);
            ticketsLoginToEarnText.SetActive(true);
            ticketsValueText.text = string.Empty;

            pointsPlayNowBtn.SetActive(false);
            pointsLoginBtn.SetActive(true);
            pointsLoginToEarnText.SetActive(true);
            pointsValueText.text = string.Empty;
        }
    }

    /// <summary>
    /// Example: if the ad and the server took 4.7 seconds, the cast gives 4, so the countdown
    /// starts at 11; after 14 seconds it would be 1 and is raised to the minimum of 3.
    /// </summary>
    private void StartDrawWithCountdown()
    {
        MusicManager.Instance.UpdateMusic(MusicManager.Instance.GameMusic);
        drawCountdown.SetActive(true);

        //parameter for countdown screen
        int timeTakenToShowDrawOnScreen = (int)(timeAtDrawResponseRecieved - timeAtGameStart);
        int countDownValue = 15 - timeTakenToShowDrawOnScreen;

        //custom timings to be adjusted 
        countDownValue = countDownValue < 3 ? 3 : (countDownValue > 15 ? 15 : countDownValue);

        //count down start
        StartCoroutine(ShowDrawCountdown(countDownValue));
    }

    /// <summary>
    /// Shows the remaining seconds in the countdown panel's second child, then hides the panel and
    /// starts the ball draw.
    /// </summary>
    IEnumerator ShowDrawCountdown(int countDownValue)
    {
        //take the count and nothing else
        for (int i = countDownValue; i >= 1; i--)
        {
            drawCountdown.transform.GetChild(1).GetComponent<Text>().text = "" + i;
            // Counts real seconds so the countdown keeps running when OnHideUnity sets
            // Time.timeScale to 0.
            yield return StartCoroutine(WaitForRealSeconds(1f));
        }

        drawCountdown.SetActive(false);

        //start the ball animation for european style
        StartDraw();
    }

    IEnumerator WaitForRealSeconds(float waitTime)
    {
        float endTime = Time.realtimeSinceStartup + waitTime;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The ball draw starts only when the player has picks and the server returned drawn numbers;
    /// otherwise nothing is animated.
    /// </summary>
    private void StartDraw()
    {
        if (userSelectedNumbers.Count == 0 || drawSelectedNumbers.Count == 0)
        {
            return;
        }
        _showBallAnimToFillDraw = true;
        currentDrawNumberAnimating = 0;
    }

    /// <summary>
    /// Switches back to menu music and opens the result screen; the win sound follows a quarter
    /// second later and plays only if the last reply credited tickets or points.
    /// </summary>
    private void ShowResult()
    {
        MusicManager.Instance.UpdateMusic(MusicManager.Instance.MenuMusic);

        //delay the sfx
        Invoke("playPrizeWonSFX", 0.25f);

        resultController.InitResultScreen(userSelectedNumbers, drawSelectedNumbers, hitNumbers);
    }

    private void playPrizeWonSFX()
    {
        if (haveUserWonPrize)
        {
            _audioSource.PlayOneShot(wonPoints);
        }
    }

    /// <summary>
    /// Called by the grid for every toggle change. The button's name is parsed as its board number,
    /// so each button must be named with its number.
    /// </summary>
    private void number_toggled(GameObject btnToggled)
    {
        if (ignoreNumberToggles)
        {
            return;
        }

        // Ten picks is the limit. An 11th toggle-on is switched straight back off, with
        // ignoreNumberToggles set so that revert does not come back into this method.
        if (userSelectedNumbers.Count == 10)
        {
            if (!btnToggled.GetComponent<Toggle>().isOn)
            {
                userSelectedNumbers.Remove(int.Parse(btnToggled.name));
                UpdateGameOddsWindow();
            }
            else
            {
                ignoreNumberToggles = true;
                btnToggled.GetComponent<Toggle>().isOn = false;
                ignoreNumberToggles = false;
            }
        }
        else
        {
            if (!btnToggled.GetComponent<Toggle>().isOn)
            {
                userSelectedNumbers.Remove(int.Parse(btnToggled.name));
            }
            else
            {
                userSelectedNumbers.Add(int.Parse(btnToggled.name));
            }
            UpdateGameOddsWindow();
        }
    }

    /// <summary>
    /// Fills the odds panel for the current number of picks. The odds JSON holds "tickets" and
    /// "points" objects, each keyed by the pick count as a string. Each of these holds an array
    /// indexed by the number of hits. Rows are filled from the top, one per hit count with a
    /// non-zero payout, and rows left over stay hidden.
    /// </summary>
    private void UpdateGameOddsWindow()
    {
        if (quickPlayInProgress)
        {
            return;
        }
        _audioSource.PlayOneShot(numberSelectSFX);

        // Without picks or without downloaded odds, only the empty placeholder panel is shown.
        if (userSelectedNumbers.Count == 0 || GlobalStatics.gameOddsArrayString == null)
        {
            gameOddsEmpty.SetActive(true);
            gameOddsWithData.SetActive(false);
        }
        else
        {
            gameOddsEmpty.SetActive(false);

            JSONNode gOddData = JSON.Parse(GlobalStatics.gameOddsArrayString);

            JSONArray ticketsHitOdds = gOddData["tickets"]["" + userSelectedNumbers.Count].AsArray;
            JSONArray pointsHitOdds = gOddData["points"]["" + userSelectedNumbers.Count].AsArray;

            gameOddsWithData.SetActive(true);

            GameObject hitsObject = gameOddsWithData.transform.GetChild(1).gameObject;

            // All rows are hidden first, so rows from a longer table do not stay on screen.
            foreach (Transform child in hitsObject.transform)
            {
                child.gameObject.SetActive(false);
            }

            int j = 0;
            for (int i = 0; i < ticketsHitOdds.Count; i++)
            {
                int ticketsHitValue = ticketsHitOdds[i].AsInt;
                int pointsHitValue = pointsHitOdds[i].AsInt;

                //do not display 0hits or X Tickets X points in odds window
                if (ticketsHitValue == 0 && pointsHitValue == 0)
                {
                    continue;
                }

                // The row label is the hit count i, while j only advances for rows actually shown.
                hitsObject.transform.GetChild(j).gameObject.transform.GetChild(0).GetComponent<Text>().text = i + "  ";

                // Ticket payouts are scaled by the bet and shortened by dropping the last three
                // digits: 12500 becomes "12k" and 999 stays "999"; the value is cut, not rounded.
                string ticketsTempString = "" + ticketsHitValue * betCount;
                if (ticketsTempString.Length > 3)
                {
                    ticketsTempString = ticketsTempString.Substring(0, (ticketsTempString.Length - 3)) + "k";
                }

                hitsObject.transform.GetChild(j).gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).GetComponent<Text>().text = ticketsTempString;

                // The points column shows the table value as stored, with the same shortening
                // applied.
                ticketsTempString = pointsHitOdds[i];
                if (ticketsTempString.Length > 3)
                {
                    ticketsTempString = ticketsTempString.Substring(0, (ticketsTempString.Length - 3)) + "k";
                }
                hitsObject.transform.GetChild(j).gameObject.transform.GetChild(1).gameObject.transform.GetChild(2).GetComponent<Text>().text = ticketsTempString;

                //enable the gameobject as its now showing something
                hitsObject.transform.GetChild(j).gameObject.SetActive(true);

                //next game object (or bottom one) gets the next value
                j++;
            }
        }
    }

    /// <summary>
    /// Shows the points icon, balance and green colour when points are selected, and tickets in
    /// blue in every other case, including an empty selection.
    /// </summary>
    private void SetCurrencyValueAndIconOnHUD()
    {
        if (currencySelected.Equals("points"))
        {
            currencyIcon.sprite = pointsCurrencyIcon;
            currencyValueText.text = "" + GlobalStatics.userPoints;
            currencyValueText.color = pointsTextColor;
        }
        else
        {
            currencyIcon.sprite = ticketsCurrencyIcon;
            currencyValueText.text = "" + GlobalStatics.userTickets;
            currencyValueText.color = ticketsTextColor;
        }
    }

    /// <summary>
    /// Fills the hot and cold panels from the global arrays. Each child slot is named with a number
    /// n from 1 and shows entry n-1. A slot whose number exceeds the array length keeps its
    /// previous text, and a null or empty array hides the whole panel.
    /// </summary>
    private void SetHotColdNumbers()
    {
        GameObject hotColdPanelHot = hotColdPanel.transform.GetChild(0).gameObject;
        GameObject hotColdPanelCold = hotColdPanel.transform.GetChild(1).gameObject;

        if (GlobalStatics.hotNumbers == null)
        {
            hotColdPanelHot.SetActive(false);
        }
        else if (GlobalStatics.hotNumbers.Length > 0)
        {
            foreach (Transform child in hotColdPanelHot.transform)
            {
                int nameInt = int.Parse(child.name);

                if (GlobalStatics.hotNumbers.Length >= nameInt)
                {
                    child.GetChild(0).GetComponent<Text>().text = "" + GlobalStatics.hotNumbers[nameInt - 1];
                }
            }
        }
        else
        {
            hotColdPanelHot.SetActive(false);
        }


        if (GlobalStatics.coldNumbers == null)
        {
            hotColdPanelCold.SetActive(false);
        }
        else if (GlobalStatics.coldNumbers.Length > 0)
        {
            foreach (Transform child in hotColdPanelCold.transform)
            {
                int nameInt = int.Parse(child.name);

                if (GlobalStatics.coldNumbers.Length >= nameInt)
                {
                    child.GetChild(0).GetComponent<Text>().text = "" + GlobalStatics.coldNumbers[nameInt - 1];
                }
            }
        }
        else
        {
            hotColdPanelCold.SetActive(false);
        }
    }

    #endregion

    #region CallBack Methods

    /// <summary>
    /// Called from the currency selector with a button named "points" or "tickets". Sets the
    /// choice, moves the toggle to match (on means tickets) and caps the bet limit at 10; a button
    /// with any other name leaves the choice empty and the previous limit in place.
    /// </summary>
    public void PlayGameCurrencySelected(GameObject _currencyGO)
    {
        startOverlayPanel.SetActive(true);
        currencySelectorPanel.SetActive(false);

        setCurrencyToggleDynamically = true;

        //display mechanism
        if (_currencyGO.name == "points")
        {
            currencySelected = "points";
            currencyToggle.GetComponent<Toggle>().isOn = false;
            betMaxPossible = GlobalStatics.userPoints;
        }
        else if (_currencyGO.name == "tickets")
        {
            currencySelected = "tickets";
            currencyToggle.GetComponent<Toggle>().isOn = true;
            betMaxPossible = GlobalStatics.userTickets;
        }

        //update bet count range
        if (betMaxPossible >= 10)
        {
            betMaxPossible = 10;
        }

        setCurrencyToggleDynamically = false;

        SetCurrencyValueAndIconOnHUD();
    }

    /// <summary>
    /// Dismisses the start overlay once the chosen currency has a balance, restores the previous
    /// picks and fits the bet to the new limit. With no balance, the refill panel opens and the
    /// overlay stays.
    /// </summary>
    public void StartOverlayClick(GameObject go)
    {
        // The balance of the chosen currency decides whether the player can play, and caps the bet.
        int balance = currencySelected.Equals("points") ? GlobalStatics.userPoints : GlobalStatics.userTickets;
        if (balance <= 0)
        {
            refillMenuPanel.SetActive(true);
        }
        else
        {
            go.SetActive(false);

            if (userSelectedNumbersRetained != null)    //re-selects the selections user had in previous game
            {
                quickPlayInProgress = true;
                foreach (int number in userSelectedNumbersRetained)
                {
                    numGridHandler.SetNumberToggleToOn(number);
                }
                quickPlayInProgress = false;
            }

            //set default game params to next play
            betMaxPossible = balance;     //user bet limit reset to max possible
            if (betMaxPossible > 10)
            {
                betMaxPossible = 10;
            }

            //if bet value has some value 
            if (betCount > betMaxPossible)
            {
                betCount = betMaxPossible;
            }

            betBtnText.text = "" + betCount;

            UpdateGameOddsWindow();
        }
    }

    #region Game BarBtn CallBackMethods

    /// <summary>
    /// Clears the board and picks ten numbers: index i*8 to i*8+7 is drawn for each i from 0 to 9,
    /// so the ten indices fall in separate blocks of eight, and the last block is 72 to 79.
    /// </summary>
    public void Quick_Play()
    {
        Reset_Game();

        //set the number again (random)
        RandomNumberSet = Utils.randomArray(RandomNumberSet);

        quickPlayInProgress = true;
        for (int i = 0; i < 10; i++)
        {
            int index = Random.Range((i * 8), (8 + (i * 8)));
            int number = RandomNumberSet[index];
            numGridHandler.SetNumberToggleToOn(number);
        }
        quickPlayInProgress = false;

        //call the method to update the odd window
        UpdateGameOddsWindow();
    }
    #endregion

    #region Playing Points or Tickets?

    /// <summary>
    /// Any user change of the currency toggle sends the player back to the currency selector to
    /// choose again.
    /// </summary>
    public void CurrencyToggle(GameObject btnToggled)
    {
        if (setCurrencyToggleDynamically)
        {
            return;
        }
        currencySelected = string.Empty;
        ShowCurrencyScreen();
    }
    #endregion

    #endregion

    #region Touch Gesture Methods

    #region Bottom Menu Buttons

    #region Game btns
    /// <summary>
    /// Clears the board only when something is selected, so an empty board is left as it is.
    /// </summary>
    public void Reset_Game()
    {
        if (userSelectedNumbers.Count == 0)
        {
            return;
        }

        ResetKenoBoard();
    }

    /// <summary>
    /// Starts a round. It locks the controls and the grid and starts the interstitial ad waterfall
    /// with AdClosedStartDraw as its close callback. It then submits the picks and bet to the
    /// server and keeps a copy of the picks for the next round. Finally it charges the bet locally.
    /// The draw waits until both the ad close and the server reply have arrived.
    /// </summary>
    public void Lock_In()
    {
        //if no number is selceted
        if (userSelectedNumbers.Count == 0)
        {
            NativePlugin.OpenAlertBox("Choose your number(s) before lock in", "true");
            return;
        }

        // Reference time for the countdown shortening in StartDrawWithCountdown.
        timeAtGameStart = Time.realtimeSinceStartup;

        //disable all the gameplay btn
        quickPLayBTN.interactable = false;
        resetBTN.interactable = false;
        lockInBTN.interactable = false;
        leftBetButton.interactable = false;
        rightBetButton.interactable = false;
        betBtnBG.sprite = betBtnBgDisabled;
        menuBTN.interactable = false;
        helpBtn.interactable = false;
        bonusBTN.interactable = false;

        // start ad waterfall, so that ad will be automatically closed, if some error happens
        adHandler.InitWaterfall(AdHandler.placementType.Interstitial, AdClosedStartDraw);

        // Disable touch on game board
        ignoreNumberToggles = true;
        numGridHandler.PrepareForDraw();
        ignoreNumberToggles = false;

        //atp ad not closed and sever is not responded
        gotboardAPIError = adClosed = false;
        boardAPIResponseWith = 0;

        // Send user selection to the server and wait for response
        StartCoroutine(APIHandler.SendUserSelection(onDrawResultRespone, betCount, userSelectedNumbers));

        //remember the numbers for next selection (quickplay)
        if (userSelectedNumbersRetained != null)
        {
            userSelectedNumbersRetained.Clear();
        }

        userSelectedNumbersRetained = null;
        userSelectedNumbersRetained = new List<int>(userSelectedNumbers);

        // The bet is charged only when it lies between 1 and the current limit; winnings are
        // credited later in onDrawResultRespone.
        if (betCount >= 1 && betCount <= betMaxPossible)
        {
            if (currencySelected.Equals("points"))
            {
                GlobalStatics.userPoints -= betCount;
                pointsValueText.text = "" + GlobalStatics.userPoints;
                currencyValueText.text = "" + GlobalStatics.userPoints;
            }
            else
            {
                GlobalStatics.userTickets -= betCount;
                ticketsValueText.text = "" + GlobalStatics.userTickets;
                currencyValueText.text = "" + GlobalStatics.userTickets;
            }
        }
    }

    /// <summary>
    /// Asks the native layer to refresh the balances from the server, or shows a retry dialog (tag
    /// 222) when offline. Then it clears the board and starts a new round either way, and hides the
    /// result screen.
    /// </summary>
    public void ClaimPrize()
    {
        if (NativePlugin.CheckInternetConnectivity())
        {
            NativePlugin.SyncUserInfoFromServer(gameObject.name);
        }
        else
        {
            GameObject alertDialog = Instantiate(alertDialogPrefab);

            alertDialogScript = alertDialog.GetComponent<AlertDialog>();
            alertDialogScript.AlertTAG = 222;
            alertDialogScript.buttonClickedEvent = AlertViewClickEvent;
            alertDialogScript.ShowAlert("Keno", "Oops! Error while synching your Tickets with server. Please check your internet connection, and try again", "Try Again!", "Cancel", string.Empty);
        }

        //re set the current point in the table
        SetCurrencyValueAndIconOnHUD();
        Reset_Game();
        currencySelected = string.Empty;
        StartGame();
        resultController.gameObject.SetActive(false);
    }

    public void quitApp()
    {
        Application.Quit();
    }

    //Keeps track of the bet from 1 to MaxBets available to user
    public void UpdateBet(string deltaValue)
    {
        // The bet wraps around: with a limit of 10, pressing left at 1 gives 10, and pressing
        // right at 10 gives 1.
        betCount += (deltaValue == "left") ? -1 : 1;

        if (betCount < 1)
        {
            betCount = betMaxPossible;
        }
        else if (betCount > betMaxPossible)
        {
            betCount = 1;
        }

        betBtnText.text = "" + betCount;

        UpdateGameOddsWindow();
    }

    #endregion

    #endregion

    #endregion

    #region Player won event (Server side event)

    /// <summary>
    /// Close callback of the ad waterfall, taking the ad side of the handshake. A success reply
    /// that arrived while the ad was open (code 1) starts the countdown now. An error reply (code
    /// 2) shows the tag 111 retry dialog. With no reply yet, it only sets adClosed so the reply
    /// handler starts the draw itself.
    /// </summary>
    public void AdClosedStartDraw()
    {
        adClosed = true;
        //close all the waterfall methods since we have reached the end of the game
        adHandler.onAdCloseStartDraw -= AdClosedStartDraw;
        adHandler.onAdCloseStartDraw = null;

        timeAtDrawResponseRecieved = Time.realtimeSinceStartup;
        if (boardAPIResponseWith == 1)
        {
            StartDrawWithCountdown();
            boardAPIResponseWith = 0;
        }
        else if (boardAPIResponseWith == 2)
        {
            //something went wrong while drawing
            GameObject alertDialog = Instantiate(alertDialogPrefab);
            alertDialogScript = alertDialog.GetComponent<AlertDialog>();
            alertDialogScript.AlertTAG = 111;
            alertDialogScript.buttonClickedEvent = AlertViewClickEvent;
            alertDialogScript.ShowAlert("Keno", "Oops! Error while submitting your numbers. Please check your internet connection, and try again", "Try Again!", "Cancel", string.Empty);
            boardAPIResponseWith = 0;
        }
    }

    #endregion

    #region Fb login and logout methods

    //communicate with the native layer
    public void OpenLoginPage()
    {
        // Hides the currency selector before creating the login screen.
        currencySelectorPanel.SetActive(false);
        Instantiate(loginPrefab);
    }

    #endregion

    #region Data Callbacks

    /// <summary>
    /// Server reply for a submission, taking the other side of the ad handshake. A reply with
    /// drawID "ERROR" and no user numbers is a failure. Otherwise the reply replaces the picks,
    /// drawn numbers and hits. It credits winnings to both balances, informs the result screen and
    /// logs the outcome. It then either starts the countdown, if the ad is gone, or records code 1
    /// for AdClosedStartDraw.
    /// </summary>
    private void onDrawResultRespone(string drawID, List<int> userNumbers, List<int> drawNumbers, List<int> matchedNumbers, int pointsWon, int ticketswon)
    {
        //error as we are getting either bad response, or time out or any other unexpected incident
        if (drawID.Equals("ERROR") && userNumbers == null)
        {
            if (gotboardAPIError)
            {
                // Second failure in a row: report it. The ad gets its close button. An open retry
                // dialog stops its spinner, or, if the ad is already closed, a new dialog is shown
                // here; otherwise AdClosedStartDraw shows it using code 2.
                boardAPIResponseWith = 2;
                adHandler.EnableCloseButton("apiloaded");

                if (alertDialogScript != null)
                {
                    alertDialogScript.StopSpinnerEnableButton();
                }
                //if dialog is not shown show it
                else if (adClosed)
                {
                    GameObject alertDialog = Instantiate(alertDialogPrefab);
                    alertDialogScript = alertDialog.GetComponent<AlertDialog>();
                    alertDialogScript.AlertTAG = 111;
                    alertDialogScript.buttonClickedEvent = AlertViewClickEvent;
                    alertDialogScript.ShowAlert("Keno", "Oops! Error while submitting your numbers. Please check your internet connection, and try again", "Try Again!", "Cancel", string.Empty);
                }
            }
            else
            {
                //try again on first failure
                gotboardAPIError = true;
                // First failure: resend the same picks and bet once without telling the user.
                StartCoroutine(APIHandler.SendUserSelection(onDrawResultRespone, betCount, userSelectedNumbers));
            }
        }
        else
        {
            userSelectedNumbers.Clear();
            userSelectedNumbers = new List<int>(userNumbers);
            drawSelectedNumbers.Clear();
            // The draw and hit lists now refer to the lists passed to this callback rather than to
            // copies.
            drawSelectedNumbers = drawNumbers;
            hitNumbers.Clear();
            hitNumbers = matchedNumbers;

            //here we know if user won any prize or nor
            if (pointsWon > 0 || ticketswon > 0)
            {
                haveUserWonPrize = true;
            }
            else
            {
                haveUserWonPrize = false;
            }

            GlobalStatics.userTickets += ticketswon;
            GlobalStatics.userPoints += pointsWon;

            resultController.UpdatePrizeWon(drawID, currencySelected, ticketswon, pointsWon);

            //logg the event
            if (ticketswon > 0)     //won
            {
                NativePlugin.GameLogEventsNative("Game Played : All", "Game Won", "" + userSelectedNumbers.Count, string.Empty, "" + betCount);
                NativePlugin.GameLogEventsNative("Game Played : " + userSelectedNumbers.Count + " Spots", "Game Won", string.Empty, "" + matchedNumbers.Count, "" + betCount);
            }
            else
            {
                NativePlugin.GameLogEventsNative("Game Played : All", "Game Lost", "" + userSelectedNumbers.Count, string.Empty, "" + betCount);
                NativePlugin.GameLogEventsNative("Game Played : " + userSelectedNumbers.Count + " Spots", "Game Lost", string.Empty, "" + matchedNumbers.Count, "" + betCount);
            }

            if (adClosed)
            {
                timeAtDrawResponseRecieved = Time.realtimeSinceStartup;
                StartDrawWithCountdown();

                // A successful retry from the error dialog closes that dialog.
                if (alertDialogScript != null)
                {
                    alertDialogScript.CloseALertDialog();
                    alertDialogScript = null;
                }

                boardAPIResponseWith = 0;
            }
            else
            {
                boardAPIResponseWith = 1;
                // The ad is still open, so the draw is left for AdClosedStartDraw and the ad is
                // allowed to show its close button.
                adHandler.EnableCloseButton("apiloaded");
            }
        }
    }

    /// <summary>
    /// Receives balances from the native layer as "points@tickets", for example "120@35", which
    /// sets 120 points and 35 tickets and a bet limit of 10. A part that fails to parse becomes 0.
    /// The update is ignored while a round is running, which is when the lock-in button is
    /// disabled.
    /// </summary>
    public void UpdateUserData(string userData)
    {
        // Note: Don't change the user info before draw is completed
        if (!lockInBTN.IsInteractable())
        {
            return;
        }

        var userInfo = userData.Split('@');

        int points = 0;
        int.TryParse(userInfo[0], out points);
        GlobalStatics.userPoints = points;

        int tickets = 0;
        int.TryParse(userInfo[1], out tickets);
        GlobalStatics.userTickets = tickets;

        //if user in middle of game only update (atp dont show any instructions)
        if (!string.IsNullOrEmpty(currencySelected))
        {
            SetCurrencyValueAndIconOnHUD();
        }

        //set default game params to next play
        betMaxPossible = GlobalStatics.userTickets;     //user bet limit reset to max possible
        if (betMaxPossible > 10)
        {
            betMaxPossible = 10;
        }

        if (alertDialogScript != null)
        {
            alertDialogScript.CloseALertDialog();
            alertDialogScript = null;
        }
    }

    /// <summary>
    /// Handles the native layer's request for a new login, acting only if the user is still marked
    /// logged in. It clears the session balances and currency, empties the board and shows the
    /// login screen. It also clears the start overlay flag, so the next StartGame shows the overlay
    /// again.
    /// </summary>
    public void NeedLoginWindowUnity(string param)
    {
        //display the server error only if user is logged in
        if (GlobalStatics.isLoggedIn)
        {
            GlobalStatics.isLoggedIn = false;

            //also reset the local currency
            currencySelected = string.Empty;
            GlobalStatics.userPoints = 0;
            GlobalStatics.userTickets = 0;

            ticketsPlayNowBtn.SetActive(false);
            ticketsRefillBtn.SetActive(false);
            pointsPlayNowBtn.SetActive(false);
            pointsRefillBtn.SetActive(false);

            currencyValueText.text = "" + 0;
            pointsValueText.text = "" + 0;
            ticketsValueText.text = "" + 0;

            ResetKenoBoard();

            Instantiate(loginPrefab);

            isStartGameInstructShown = false;

            // if SDK is initialized almost every time this will be true
            // Avoid Facebook Logout during Start of Game, so that user have to enter his login details everytime
            if (FB.IsLoggedIn)
            {
                // The Facebook session is logged out, so the next login asks for credentials
                // again.
                FB.LogOut();
            }

            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, OnHideUnity);
            }
        }
    }

    void InitCallback()
    {
    }

    /// <summary>
    /// Facebook SDK visibility callback: game time stops while the SDK hides the game and resumes
    /// when it returns; the draw countdown uses real time instead.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    /// <summary>
    /// Empties all three number lists, clears the grid with its toggle events ignored and unlocks
    /// every gameplay button. It also shows the empty odds panel. The retained picks and the bet
    /// are kept for the next round.
    /// </summary>
    public void ResetKenoBoard()
    {
        //reset the board for new game
        userSelectedNumbers.Clear();
        drawSelectedNumbers.Clear();
        hitNumbers.Clear();
        // The draw list is empty now, so a ball animation in progress stops with it.
        _showBallAnimToFillDraw = false;

        ignoreNumberToggles = true;
        numGridHandler.ResetNumberGrid();
        ignoreNumberToggles = false;

        //enable all the gameplay btn
        quickPLayBTN.interactable = true;
        resetBTN.interactable = true;
        lockInBTN.interactable = true;
        leftBetButton.interactable = true;
        rightBetButton.interactable = true;
        betBtnBG.sprite = betBtnBgEnabled;
        menuBTN.interactable = true;
        helpBtn.interactable = true;
        bonusBTN.interactable = true;

        gameOddsEmpty.SetActive(true);
        gameOddsWithData.SetActive(false);

        System.GC.Collect();
    }

    #endregion

    /// <summary>
    /// Handles the retry dialogs by tag. With tag 111 (failed submission), Cancel resyncs the
    /// balances and starts a fresh round, while the other button resends the same picks with a
    /// spinner. With tag 222 (failed balance sync), Cancel closes the dialog, and the other button
    /// retries only when a connection is now available; otherwise the dialog stays as it was.
    /// </summary>
    public void AlertViewClickEvent(int alertTAG, GameObject alertDialog, string buttonClicked)
    {
        //resync fail for lockIn (Draw)
        if (alertTAG == 111)
        {
            if (buttonClicked.ToLower().Contains("cancel"))
            {
                NativePlugin.SyncUserInfoFromServer(gameObject.name);

                currencySelected = string.Empty;
                Reset_Game();
                StartGame();

                Destroy(alertDialog);
                alertDialogScript = null;
            }
            else
            {
                alertDialog.GetComponent<AlertDialog>().StartSpinnerDisableButton();
                StartCoroutine(APIHandler.SendUserSelection(onDrawResultRespone, betCount, userSelectedNumbers));
            }
        }
        else if (alertTAG == 222)       //resync fail for ClaimPrize
        {
            if (buttonClicked.ToLower().Contains("cancel"))
            {
                Destroy(alertDialog);
                alertDialogScript = null;
            }
            else
            {
                //check again if internet is back!
                if (NativePlugin.CheckInternetConnectivity())
                {
                    alertDialog.GetComponent<AlertDialog>().StartSpinnerDisableButton();
                    NativePlugin.SyncUserInfoFromServer(gameObject.name);
                }
            }
        }
    }
}
