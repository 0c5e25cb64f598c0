/*
 * Runs the in-game menu: four pages chosen by toggles, an odds table, and links to rewards, the
 * store, a social page and support email. On start it registers its object name with NativePlugin
 * and fills the odds table for 10 picks from the JSON in GlobalStatics.gameOddsArrayString.
 * OnOddsTabToggle refills the table for another pick count and resizes its content. Escape or
 * resumeGame restarts the game through the main camera's GameController and destroys the menu.
 * UpdateUserData writes points and tickets into GlobalStatics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using Facebook.Unity;

public class MenuController : MonoBehaviour {

	// ===================== Public Variables
	public GameObject page_title;
	public GameObject page_overview;
	public GameObject page_odds;
	public GameObject page_rewards;
	public GameObject page_support;

	/// <summary>
	/// Needs at least ten child rows. In each row, child 0 is the number label, child 1 holds the
	/// ticket value at its child 0 and the point value at its child 4, and child 2 is the odds
	/// label.
	/// </summary>
	public GameObject oddsViewContent;

	// ===================== Private Variables
	private string pageTitleString = "Overview";
	private static Dictionary<string, int> cl;

	// ===================== Unity Methods
	void Start () {
		NativePlugin.SetGameObjectNative (this.gameObject.name);
		page_title.GetComponent<Text>().text = pageTitleString;

		page_overview.SetActive (true);
		page_odds.SetActive (false);
		page_rewards.SetActive (false);
		page_support.SetActive (false);

		// Start always shows the 10-pick table.
		int pickCount = 10;

		if(GlobalStatics.gameOddsArrayString != null){
			JSONNode oddsJson = JSON.Parse( GlobalStatics.gameOddsArrayString ) ;

			// Both arrays are keyed by the pick count as a string, for example
			// oddsJson["tickets"]["10"]; the loop reads them from index 1, so element 0 is never
			// shown.
			JSONArray ticketsArray = oddsJson["tickets"][""+pickCount].AsArray;
			JSONArray pointsArray = oddsJson["points"][""+pickCount].AsArray;

			// An empty tickets array hides every row.
			if (ticketsArray.Count == 0) {
				pickCount = 0;
			}
			// Row i uses child i-1, array element i and gameOddsOfHit[pickCount-1][i-1]; with 10
			// picks, row 3 reads tickets[3], points[3] and gameOddsOfHit[9][2].
			for (int i = 1; i <= pickCount; i++) {
				GameObject child = oddsViewContent.transform.GetChild (i - 1).gameObject;
				child.SetActive (true);
				child.transform.GetChild (0).GetComponent<Text> ().text = i + "           ";
				//prize
				GameObject prizeRow = child.transform.GetChild (1).gameObject;
				string countText = ticketsArray [i];
				// Longer values drop their last three characters and gain "k", so "25000" becomes
				// "25k" and "1500" becomes "1k"; this truncates rather than rounds.
				if (countText.Length > 3) {
					countText = countText.Substring (0, countText.Length - 3) + "k";
				}
				prizeRow.transform.GetChild (0).GetComponent<Text> ().text = countText;

				countText = pointsArray [i];
				if (countText.Length > 3) {
					countText = countText.Substring (0, countText.Length - 3) + "k";
				}
				prizeRow.transform.GetChild (4).GetComponent<Text> ().text = countText;

				// Odds
				child.transform.GetChild (2).gameObject.GetComponent<Text> ().text = "    1:" + GameConstants.gameOddsOfHit [pickCount - 1] [i - 1];
			}
		} else {
			// With no odds data, every row is hidden.
			pickCount = 0;
		}

		// Hides rows past pickCount, leaving exactly pickCount of the fixed ten visible.
		for (int i = pickCount + 1; i <= 10; i++) {
			oddsViewContent.transform.GetChild (i - 1).gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Unity reports the Android back key as Escape, so back also resumes the game.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// back button pressed.. resume the game
			resumeGame ();
		}
	}

	// ===================== UI Methods
	public void OnTabChange(GameObject _tabGO){
		
		// if selected tab is already opened, ignore
		if (_tabGO.name == pageTitleString.ToLower () || !_tabGO.GetComponent<Toggle> ().isOn) {
			// Skips when the tab name equals the current title in lower case or its Toggle is off,
			// so only a newly selected, different tab switches pages.
			return;
		}
		
		// Turn off all the pages
		page_overview.SetActive (false);
		page_odds.SetActive (false);
		page_rewards.SetActive (false);
		page_support.SetActive (false);
		// Open the selected tab with corresponding name
		switch(_tabGO.name){
		case "overview":
			pageTitleString = "Overview";
			page_overview.SetActive (true);
			break;
		case "odds":
			pageTitleString = "Odds";
			page_odds.SetActive (true);
			break;
		case "rewards":
			pageTitleString = "Rewards";
			page_rewards.SetActive (true);
			break;
		case "support":
			pageTitleString = "Support";
			page_support.SetActive (true);
			break;
		// An unknown tab name falls back to the overview page.
		default:
			pageTitleString = "Overview";
			page_overview.SetActive (true);
			break;
		}
		page_title.GetComponent<Text>().text = pageTitleString;
	}

	/// <summary>
	/// The toggle's GameObject name must be the pick count as digits, such as "5", because
	/// int.Parse throws on anything else; then the table is filled just as Start does.
	/// </summary>
	public void OnOddsTabToggle(GameObject _tabGO){
		if (_tabGO.GetComponent<Toggle> ().isOn) {
			int pickCount = int.Parse (_tabGO.name);

			if(GlobalStatics.gameOddsArrayString != null){
				JSONNode oddsJson = JSON.Parse( GlobalStatics.gameOddsArrayString ) ;

				JSONArray ticketsArray = oddsJson["tickets"][""+pickCount].AsArray;
				JSONArray pointsArray = oddsJson["points"][""+pickCount].AsArray;

				if (ticketsArray.Count == 0) {
					pickCount = 0;
				}
				for (int i = 1; i <= pickCount; i++) {
					GameObject child = oddsViewContent.transform.GetChild (i - 1).gameObject;
					child.SetActive (true);
					child.transform.GetChild (0).GetComponent<Text> ().text = i + "           ";
					//prize
					GameObject prizeRow = child.transform.GetChild (1).gameObject;
					string countText = ticketsArray [i];
					if (countText.Length > 3) {
						countText = countText.Substring (0, countText.Length - 3) + "k";
					}
					prizeRow.transform.GetChild (0).GetComponent<Text> ().text = countText;

					countText = pointsArray [i];
					if (countText.Length > 3) {
						countText = countText.Substring (0, countText.Length - 3) + "k";
					}
					prizeRow.transform.GetChild (4).GetComponent<Text> ().text = countText;

					// Odds
					child.transform.GetChild (2).gameObject.GetComponent<Text> ().text = "    1:" + GameConstants.gameOddsOfHit [pickCount - 1] [i - 1];
				}
			} else {
				pickCount = 0;
			}

			for (int i = pickCount + 1; i <= 10; i++) {
				oddsViewContent.transform.GetChild (i - 1).gameObject.SetActive (false);
			}

			Vector2 temp = oddsViewContent.GetComponent<RectTransform>().sizeDelta;
			// Each visible row takes 59 units plus 4 overall: five rows give 299, and zero rows
			// give 4.
			temp.y = 59 * pickCount + 4;
			oddsViewContent.GetComponent<RectTransform> ().sizeDelta = temp;
		}
	}

	public void resumeGame(){
		Camera.main.GetComponent<GameController> ().StartGame ();
		Destroy (this.gameObject);
	}

	public void OpenRewardsPage(){
		NativePlugin.OpenRewardPageNative ();
	}

	public void OpenFbPage(){
		Application.OpenURL ("https://facebook.com/Zentrova");		
	}

	public void OpenStoreRateUs(){
		// The market scheme opens the Android store listing for the bundle ID reported by
		// NativePlugin.
		string bundleID = NativePlugin.GetBundleID ();
		Application.OpenURL ("market://details?id="+bundleID);		
	}

	public void OpenContactEmail(){
		string emailTo = "support@zentrova.example";
		string subject = "Keno Help: user [" + NativePlugin.GetUserID () +"]";
		// Subject and body are escaped so spaces, brackets and newlines survive in the mailto URL.
		subject = MyEscapeURL (subject);
		string body = MyEscapeURL("Please Enter your message here\n\n\n\n______________\n\nPlease Do Not Modify This\n\nModel: "+SystemInfo.deviceModel+"\n\nOS: "+SystemInfo.operatingSystem+"\n______________");
		
		Application.OpenURL("mailto:" + emailTo + "?subject=" + subject + "&body=" + body);
	}

	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	/// <summary>
	/// Expects "points@tickets": "120@3" sets 120 points and 3 tickets. A non-numeric part becomes
	/// 0, and input without "@" throws at index 1.
	/// </summary>
	public void UpdateUserData(string userData){
		string[] userDataArray = userData.Split('@');

		int userPoints=0;
		int.TryParse (userDataArray[0], out userPoints);
		GlobalStatics.userPoints = userPoints;

		int userTickets=0;
		int.TryParse (userDataArray[1], out userTickets);
		GlobalStatics.userTickets = userTickets;
	}
}
