/*
 * Fills a fixed pool of ten row objects with the recent winners from GlobalStatics when the screen
 * starts, and sizes the scroll content to fit the rows shown. OnDragUp snaps the content position
 * to a whole row.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecentWinnersScreen : MonoBehaviour
{
    [Header("UI Elements:")]
    public GameObject recentWinnersViewContent;

    Vector2 containerPos;
    float rowHeight = 63.881f; 

    private void Start()
    {
        var count = 0;
        if(GlobalStatics.recentWinnersArray != null)
        {
            count = GlobalStatics.recentWinnersArray.Count;
            for (int i = 0; i < count; i++)
            {
                // Row i is child i, so the content needs at least as many children as there are
                // winners.
                var rowContainer = recentWinnersViewContent.transform.GetChild(i).gameObject;
                rowContainer.SetActive(true);

                var item = GlobalStatics.recentWinnersArray[i];
                rowContainer.transform.GetChild(0).GetComponent<Text>().text = item["name"];
                rowContainer.transform.GetChild(2).GetComponent<Text>().text = item["tickets"];
                rowContainer.transform.GetChild(3).GetComponent<Text>().text = item["point_value"];
            }
        }
        // Hides the unused rows of the ten. For example, three winners hide children 3 to 9.
        for(int c = count+1;c<=10;c++)
        {
            recentWinnersViewContent.transform.GetChild(c-1).gameObject.SetActive(false);
        }
        var contentSizeDelta = recentWinnersViewContent.GetComponent<RectTransform>().sizeDelta;
        // Three winners give 3 × 63.881 = 191.643 units of height.
        contentSizeDelta.y = rowHeight * count;
        recentWinnersViewContent.GetComponent<RectTransform>().sizeDelta = contentSizeDelta;
    }

    public void OnDragUp()
    {   
        containerPos = recentWinnersViewContent.GetComponent<RectTransform>().localPosition;
        // The y value is rounded to the nearest row. For example, y = 100 gives 1 with a remainder
        // of 36.119, which is over half a row, so y snaps to 2 × 63.881 = 127.762. A negative y
        // truncates toward zero, and its negative remainder never passes the test.
        var temp = (int)(containerPos.y / rowHeight);
        if (containerPos.y % rowHeight > (rowHeight * 0.5f))
        {
            temp++;
        }
        containerPos.y = temp * rowHeight;
        recentWinnersViewContent.GetComponent<RectTransform>().localPosition = containerPos;
    }
}
