/*
 * Shows the draw result: the drawn numbers, the player's numbers marked gold when matched, and
 * either a prize panel or a try-again panel. InitResultScreen fills both grids, and UpdatePrizeWon
 * picks the panel and shows the draw ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultController : MonoBehaviour
{
    public GameObject ticketsClaimButton;
    public GameObject ticketsTryAgainButton;

    public RectTransform drawNumGrid;
    public RectTransform userNumGrid;

    public Text ticketsyouWonPointsText;
    public Text ticketscongratsPointsText;

    public Text wonTicketsText;
    public Text wonPointsText;

    public GameObject ticketicon;
    public GameObject pointicon;

    public Text tryAgainText;
    public Text youWonText;

    public Sprite greenBG;
    public Sprite goldBG;

    public Text drawingID;

    public void InitResultScreen(List<int> userNumbers, List<int> drawNumbers, List<int> matchedNumbers)
    {
        gameObject.SetActive(true);

        var count = 0;
        // Every child of drawNumGrid takes one drawn number, so drawNumbers needs at least as many
        // entries as the grid has children.
        foreach (Transform child in drawNumGrid.transform)
        {
            child.gameObject.transform.GetChild(0).GetComponent<Text>().text = string.Empty + drawNumbers[count];
            count++;
        }

        var userCount = 0;
        foreach (Transform child in userNumGrid.transform)
        {
            // Only the first userNumbers.Count cells are shown. For example, five numbers in a
            // grid of ten show cells 0 to 4 and hide the rest.
            if(userCount < userNumbers.Count)
            {
                child.gameObject.SetActive(true);
                var item = userNumbers[userCount];

                child.gameObject.transform.GetChild(0).GetComponent<Text>().text = string.Empty + item;
                
                // A number is gold when it appears in matchedNumbers, and green otherwise.
                if (matchedNumbers.Contains(item))
                {
                    child.gameObject.GetComponent<Image>().sprite = goldBG;
                }
                else
                {
                    child.gameObject.GetComponent<Image>().sprite = greenBG;
                }
                userCount++;
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public void UpdatePrizeWon(string drawID, string currency, int ticketWon, int pointsWon)
    {
        drawingID.text = drawID;

        // Points are shown only when tickets were won; with zero tickets the try-again panel
        // appears even if pointsWon is above 0.
        if (ticketWon > 0)
        {
            ticketscongratsPointsText.text = "CONGRATULATIONS!";
            var temp = string.Empty + ticketWon;
            // Pads the ticket count with spaces to four characters before "and". For example, 25
            // becomes "25" plus two spaces.
            for (int i = temp.Length; i < 4; i ++, temp+=" ");
            temp += "<color=#1>and</color>";
            wonTicketsText.text = temp;
            wonPointsText.text = string.Empty + pointsWon;
            youWonText.text = "You won";
            ticketicon.SetActive(true);
            pointicon.SetActive(true);
            tryAgainText.text = string.Empty;
            ticketsClaimButton.SetActive(true);
            ticketsTryAgainButton.SetActive(false);
        }
        else
        {
            ticketscongratsPointsText.text = "TOUGH LUCK!";
            tryAgainText.text = "But don't give up.";
            wonTicketsText.text = string.Empty;
            wonPointsText.text = string.Empty;
            youWonText.text = string.Empty;
            ticketicon.SetActive(false);
            pointicon.SetActive(false);
            ticketsClaimButton.SetActive(false);
            ticketsTryAgainButton.SetActive(true);
        }
    }
}
