/*
 * Shows an announcement cover image inside its parent canvas. Awake starts a download for the URL
 * in the shared announcement data, or closes at once if there is none, and shows the close button
 * two seconds later. Update polls a shared flag: 1 applies the downloaded sprite and 2 closes the
 * canvas. OnDestroy clears the flag and sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementHandler : MonoBehaviour {

    #region "OBJECT DECLARATION"
    GameObject parentCanvas;
    public GameObject closeBtn;
    public Image coverImage;
    #endregion

    #region "MONOBEHAVIOURS"
    // Use this for initialization
    void Awake () {
        parentCanvas = gameObject.transform.parent.gameObject;
        Debug.Log(parentCanvas.name);
        //Download and display image
        string imageUrl = GlobalStatics.announcementJson["default_image"];
        if (imageUrl != null)
        {
            StartCoroutine(APIHandler.DownloadAnnouncementImage(imageUrl));
        }
        else {
            CloseBtnEvent();
        }

        Invoke("EnableCloseButton", 2f);
    }
	
	// Update is called once per frame
	void Update () {
	    if (GlobalStatics.readyToShowAnnouncement == 1) {
            // Cleared first so that the sprite is assigned only once per signal.
            GlobalStatics.readyToShowAnnouncement = 0;
            coverImage.sprite = GlobalStatics.announcementImage;
        }
        else if (GlobalStatics.readyToShowAnnouncement == 2)
        {
            CloseBtnEvent();
        }
	}
    #endregion

    #region "CLASSES"
    public void EnableCloseButton() {
        closeBtn.SetActive(true);
    }

    public void CloseBtnEvent()
    {
        // Destroying the parent canvas also destroys this child object, which runs OnDestroy
        // below.
        Destroy(parentCanvas);
    }
    #endregion

    #region "DESTROYED"
    void OnDestroy() {
        GlobalStatics.readyToShowAnnouncement = 0;
        GlobalStatics.announcementImage = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    #endregion
}
