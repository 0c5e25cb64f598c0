/*
 * When enabled, shows the image for GlobalStatics.currentBonusRank, which must be a valid index
 * into rankNumImages, and starts the fade-in; EndOfAnimation deactivates the object and then
 * requests the idle state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class RankUpgradeTransition : MonoBehaviour {
    [Header("Sprite Image:")]
    public Sprite[] rankNumImages;

    private void OnEnable()
    {
        gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = rankNumImages[GlobalStatics.currentBonusRank];
        gameObject.GetComponent<Animator>().Play("BlackBGFadeIn");
    }

    public void EndOfAnimation()
    {
        gameObject.SetActive(false);
        gameObject.GetComponent<Animator>().Play("idle");
    }

}
