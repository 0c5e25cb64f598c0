/*
 * Drives the login screen: it switches between a Facebook page and an email page, and within the
 * email page between login and signup tabs. Facebook login initializes the SDK if needed, asks for
 * read permissions, then queries the graph for email and id and passes them with the token to
 * NativePlugin along with this object's name. Email login and registration pass the stored fields
 * the same way. LoginSuccessful takes the sign-in reply string: a failure re-enables the Facebook
 * button, while success marks the player logged in, starts the game or the first-launch help, and
 * destroys the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;

public class LoginHandler : MonoBehaviour {
	public GameObject facebookLoginPage;
	public GameObject emailLoginPage;

	[Header ("Login and Registration elements:")]
	public GameObject loginPanel;
	public GameObject registerButton;

	public Text loginSubTitle;
	public Button loginTab;
	public Button signupTab;

	public Button FBLoginButton;

	private GameController gameContrlr;

	private string fbUserAccessToken;
	private string email;
	private string password;
	/// <summary>
	/// True while the login tab is selected; ToggleLoginRegister uses it so tapping the already
	/// active tab changes nothing.
	/// </summary>
	private bool isLoginToggleOn;

	/// <summary>
	/// Resets everything on each enable: the Facebook page is shown, the login tab is selected,
	/// typed credentials are cleared and the button is re-enabled. GameController is looked up on
	/// Camera.main, so that component must be there before this runs.
	/// </summary>
	void OnEnable(){
		emailLoginPage.SetActive (false);
		facebookLoginPage.SetActive (true);

		FBLoginButton.interactable = true;
		gameContrlr = Camera.main.GetComponent<GameController> ();

		email = string.Empty;
		password = string.Empty;

		isLoginToggleOn = true;
		loginTab.interactable = false;
		signupTab.interactable = true;
		loginPanel.SetActive (true);
		registerButton.SetActive (false);
		loginSubTitle.text = "Log In with your Email:";
	}

	/// <summary>
	/// Logs whenever this object is destroyed while GlobalStatics.isLoggedIn is false; that
	/// includes skipLogin and app shutdown, not only closing from this screen.
	/// </summary>
	void OnDestroy(){
		if (!GlobalStatics.isLoggedIn) {
			NativePlugin.LogEventsNative ("App closed from login Screen");
		}
	}

	public void FBLogin(){
		// Stays disabled until a callback reports failure, so repeated taps cannot start a second
		// login attempt.
		FBLoginButton.interactable = false;
		// FB.Init finishes asynchronously; InitCallback then makes the same permission request.
		if (!FB.IsInitialized) {
			FB.Init (InitCallback, OnHideUnity);
		} else {
			List<string> permission = new List<string> (){"public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions (permission, AuthCallback);
		}
	}

	void InitCallback(){
		if (FB.IsInitialized) {
			List<string> permission = new List<string> (){ "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions (permission, AuthCallback);
		} else {
			// Init did not succeed, so the button is handed back for another try.
			FBLoginButton.interactable = true;
		}
	}

	/// <summary>
	/// Freezes game time while the SDK hides the Unity view and sets it back to 1 when shown,
	/// overwriting any other timeScale.
	/// </summary>
	void OnHideUnity(bool isGameShown){
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	void AuthCallback(ILoginResult result){
		// Success is judged by FB.IsLoggedIn, not by the result, so a cancelled or failed login
		// re-enables the button.
		if (FB.IsLoggedIn) {
			// Kept in a field because graphCallback, which runs after the graph request, sends it
			// on with the email.
			fbUserAccessToken = AccessToken.CurrentAccessToken.TokenString;
			FB.API ("/me?fields=email",HttpMethod.GET,graphCallback);
		} else {
			FBLoginButton.interactable = true;
		}
	}

	void graphCallback(IGraphResult result){
		var emailJson = JSON.Parse (result.RawResult);
		string userEmail = emailJson ["email"];
		string userFBid = emailJson ["id"];

		NativePlugin.SigninWithFBAccessToken (this.gameObject.name, fbUserAccessToken, userFBid, userEmail);
	}

	public void EmailPassLogin(){
		// Login passes "true" and EmailPassRegister passes "false" as the second argument; email
		// and password are whatever updateEmailPassText last stored, which is empty right after
		// OnEnable.
		NativePlugin.SigninWithEmailPass (this.gameObject.name, "true", email, password);
	}

	public void EmailPassRegister(){
		NativePlugin.SigninWithEmailPass (this.gameObject.name, "false", email, password);
	}

	/// <summary>
	/// Chooses the page by the tapped button's GameObject name; any other name leaves both pages
	/// unchanged.
	/// </summary>
	public void changeLoginPage(GameObject goBtn){
		if (goBtn.name == "changeloginwithemail") {
			emailLoginPage.SetActive (true);
			facebookLoginPage.SetActive (false);
		} else if (goBtn.name == "changeloginwithFB") {
			emailLoginPage.SetActive (false);
			facebookLoginPage.SetActive (true);
		}
	}

	/// <summary>
	/// The login branch repeats OnEnable's defaults, and the signup branch mirrors it.
	/// </summary>
	public void ToggleLoginRegister(GameObject loginRegGO){
		if (!isLoginToggleOn && loginRegGO.name == "logintab") 
		{
			isLoginToggleOn = true;
			loginTab.interactable = false;
			signupTab.interactable = true;
			loginPanel.SetActive (true);
			registerButton.SetActive (false);
			loginSubTitle.text = "Log In with your Email:";
		} else if (isLoginToggleOn && loginRegGO.name == "signuptab")
		{
			isLoginToggleOn = false;
			loginTab.interactable = true;
			signupTab.interactable = false;
			loginPanel.SetActive (false);
			registerButton.SetActive (true);
			loginSubTitle.text = "Register with Email and get 50 Points!";
		}
	}
	public void tncButtonClick(){
		NativePlugin.OpenIngameWebviewNative ("Terms and Conditions", "https://search.zentrova.example/mobile/terms");
	}

	public void privacyButtonClick(){
		NativePlugin.OpenIngameWebviewNative ("Zentrova Privacy Policy", "https://search.zentrova.example/mobile/privacy");
	}

	public void skipLogin(){
		gameContrlr.StartGame ();
		Destroy (this.gameObject);
	}

	public void forgotPassword(){
		NativePlugin.ForgotPasswordNative();
	}

	/// <summary>
	/// Picks the field by GameObject name, "emailinput" or "passinput"; the object must carry an
	/// InputField.
	/// </summary>
	public void updateEmailPassText(GameObject goBtn){
		if (goBtn.name == "emailinput") {
			email = goBtn.GetComponent<InputField> ().text;
		} else if (goBtn.name == "passinput") {
			password = goBtn.GetComponent<InputField> ().text;
		}
	}
		
	public void LoginSuccessful(string param)
	{
		// A reply containing "fail" anywhere counts as failure, and only the Facebook button is
		// restored.
		if (param.Contains ("fail")) {
			FBLoginButton.interactable = true;
		} else {
			GlobalStatics.isLoggedIn = true;
			// A missing pref reads as 0, meaning first launch; it is set to 1 and saved before
			// help opens, so help appears on only one launch.
			if (PlayerPrefs.GetInt (GameConstants.kIsFirstLaunchPref, 0) == 0) {
				PlayerPrefs.SetInt (GameConstants.kIsFirstLaunchPref, 1);
				PlayerPrefs.Save ();
				gameContrlr.OpenIngamHelpMenu ();
			} else {
				gameContrlr.StartGame ();
			}
			// isLoggedIn is already true here, so OnDestroy logs nothing.
			Destroy (this.gameObject);
		}
	}
}
