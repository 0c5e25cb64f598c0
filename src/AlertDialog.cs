using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up with up to three buttons; each button's child 0 holds its label Text, and the left
/// button's child 1 is the spinner.
/// </summary>
public class AlertDialog : MonoBehaviour
{
    //Assigned via inspector:
    public ButtonClickEvent buttonClickedEvent;                         //Callback
    /// <summary>
    /// Set by the caller and handed back unchanged in the click callback so one handler can tell
    /// dialogs apart.
    /// </summary>
    private int alertTAG;

    //Assigned via inspector:
    public Text titleText;                  //Title Text
    public Text descriptionText;            //Description Text
    public GameObject buttonLeftGO;          //Left Button
    public GameObject buttonRightGO;         //Right Button
    public GameObject buttonCenterGO;        //Center Button
    
    public int AlertTAG
    {
        set { alertTAG = value; }
    }

    //Use to show the alert with the given resources (title, message, etc).
    public void ShowAlert( string title, string message, string buttonLeftString, string buttonRightString, string buttonCenterString )
    {
        //Show strings
        titleText.text = title;
        descriptionText.text = message;
        
        // An empty string leaves that button in its current active state, so pass "" to hide it; a
        // null string throws here.
        if( buttonLeftString.Length > 0)
        {
            //Change left button text
            buttonLeftGO.SetActive(true);
            buttonLeftGO.transform.GetChild(0).gameObject.GetComponent<Text>().text = buttonLeftString;
        }
        
        if (buttonRightString.Length > 0)
        {
            //Change right button text
            buttonRightGO.SetActive(true);
            buttonRightGO.transform.GetChild(0).gameObject.GetComponent<Text>().text = buttonRightString;
        }

        if (buttonCenterString.Length > 0)
        {
            //Change center button text
            buttonCenterGO.SetActive(true);
            buttonCenterGO.transform.GetChild(0).gameObject.GetComponent<Text>().text = buttonCenterString;
        }
    }

    //Button clicked:
    public void ButtonClicked(GameObject button)
    {
        // The label text is what the callback receives, so callers match on the exact string
        // passed to ShowAlert.
        string buttonText = button.transform.GetChild(0).gameObject.GetComponent<Text>().text;  //Get the text of the button.
        // Throws if no handler has been assigned in the inspector or by code.
        buttonClickedEvent(alertTAG, gameObject, buttonText);       //Invoke buttonClickedEvnet callback. Pass tag, GameObject, text
    }

    /// <summary>
    /// Busy state: the left label is swapped for its spinner and both side buttons stop taking
    /// clicks; the centre button is left alone.
    /// </summary>
    public void StartSpinnerDisableButton()
    {
        buttonLeftGO.GetComponent<Button>().interactable = false;
        buttonLeftGO.transform.GetChild(0).gameObject.SetActive(false);
        buttonLeftGO.transform.GetChild(1).gameObject.SetActive(true);
        buttonRightGO.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Undoes StartSpinnerDisableButton exactly; calling it without a prior start just re-enables
    /// both buttons.
    /// </summary>
    public void StopSpinnerEnableButton()
    {
        buttonLeftGO.GetComponent<Button>().interactable = true;
        buttonLeftGO.transform.GetChild(0).gameObject.SetActive(true);
        buttonLeftGO.transform.GetChild(1).gameObject.SetActive(false);
        buttonRightGO.GetComponent<Button>().interactable = true;
    }

    public void CloseALertDialog()
    {
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // Frees assets the dialog held once it is gone, at the cost of a full collection on every
        // close.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    //Delegate
    public delegate void ButtonClickEvent(int alerttag, GameObject alertDialog, string buttonClicked);
}
