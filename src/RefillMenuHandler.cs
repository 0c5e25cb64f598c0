/*
 * Runs the ticket refill screen. WatchAds starts an ad waterfall and a ticket request together;
 * when that ad closes, a second waterfall starts and its close button is enabled three seconds
 * later. WatchADAPIResponse counts a reply as failure only when it reports an error and tickets
 * are still zero or fewer. A failure retries once automatically, then through an alert dialog.
 * Success syncs user info, starts the game and hides the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class RefillMenuHandler : MonoBehaviour {

	public AdHandler adhandler;
	public GameObject alertDialogPrefab;
	public GameObject closeButton;
	public Text ticketValue;

	private AlertDialog alertDialogScript;

	/// <summary>
	/// Not cleared in OnEnable, so on later visits the first failure goes straight to the dialog.
	/// </summary>
	private bool didAPIAlreadyFailed;

	void OnEnable(){
		// Hidden again on each visit; LateUpdate shows it once the player has a ticket.
		closeButton.SetActive (false);
		ticketValue.text = GlobalStatics.userTickets+" Keno Tickets";
	}

	/// <summary>
	/// Checked every frame, so the close button and the count appear once tickets reach 1, for
	/// example after a sync.
	/// </summary>
	void LateUpdate(){
		if (GlobalStatics.userTickets >= 1) {
			closeButton.SetActive (true);
			ticketValue.text = GlobalStatics.userTickets+" Keno Tickets";
		}
	}
	public void WatchAds(){
		adhandler.InitWaterfall (AdHandler.placementType.Refill,AdClosedRefill);
		StartCoroutine (APIHandler.GetTicketForWatchingAds (WatchADAPIResponse,"tornezo_combre"));
    }

    public void AdClosedRefill(){
		// Unsubscribes and then nulls the delegate, so no handler remains before the next
		// waterfall sets its own.
		adhandler.onAdCloseStartDraw -= AdClosedRefill;
		adhandler.onAdCloseStartDraw = null;

        adhandler.InitWaterfall(AdHandler.placementType.RefillClose, AdClosedRefillClose);
        // Invoke finds the method by its string name, so renaming EnableCloseOnInterstitial needs
        // this string changed too.
        Invoke("EnableCloseOnInterstitial", 3f);
    }

    public void EnableCloseOnInterstitial()
    {
        adhandler.EnableCloseButton("apiloaded");
    }
		
	public void AdClosedRefillClose(){
		adhandler.onAdCloseStartDraw -= AdClosedRefillClose;
		adhandler.onAdCloseStartDraw = null;
	}

	public void WatchADAPIResponse(bool isError){
		// means the ad wasnt closed properly.. so dont give tickets
		if (isError && GlobalStatics.userTickets <= 0) {//error happened and tickets < 1 
			if (!didAPIAlreadyFailed) { // allow one more retry
				didAPIAlreadyFailed = true;
    			StartCoroutine (APIHandler.GetTicketForWatchingAds (WatchADAPIResponse,"tornezo_combre"));
			} else if (alertDialogScript != null) {
				alertDialogScript.StopSpinnerEnableButton ();
			} else {
				GameObject alertdg = Instantiate (alertDialogPrefab);
				alertDialogScript = alertdg.GetComponent<AlertDialog> ();

				// Tag 111 is how AlertViewClickEvent recognises this dialog.
				alertDialogScript.AlertTAG = 111;
				alertDialogScript.buttonClickedEvent = AlertViewClickEvent;
				alertDialogScript.ShowAlert("Keno", "Oops! Error while getting you more Tickets. Please check your internet connection or Restart Keno, and \ntry again", "Try Again!", "Cancel", "");
			}
		} else {//error conditions are good. 
			NativePlugin.SyncUserInfoFromServer (this.gameObject.name);
			Camera.main.GetComponent<GameController> ().StartGame ();
			if (alertDialogScript != null) {
				alertDialogScript.CloseALertDialog ();
				alertDialogScript = null;
			}
			// The screen is deactivated, not destroyed, so OnEnable hides the close button again
			// on the next show.
			this.gameObject.SetActive (false);
		}
	}

	public void AlertViewClickEvent(int alertTAG, GameObject alertDialog,string buttonClicked){
		if (alertTAG == 111) {
			// Any label containing "cancel", in any case, closes the dialog; other buttons retry
			// only while tickets are zero or fewer, and otherwise just close it.
			if (buttonClicked.ToLower ().Contains ("cancel")) {
				Destroy (alertDialog);
				alertDialogScript = null;
			} else {
				if (GlobalStatics.userTickets <= 0) {
					alertDialog.GetComponent<AlertDialog> ().StartSpinnerDisableButton ();
					StartCoroutine (APIHandler.GetTicketForWatchingAds (WatchADAPIResponse,"tornezo_combre"));
				} else {
					Destroy (alertDialog);
					alertDialogScript = null;
				}
			}
		}
	}
}
