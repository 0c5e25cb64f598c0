/*
 * Scrolls one line of text right to left in a loop. StartMarquee sets the text, widens it and
 * places it at the right edge, then FixedUpdate moves it each physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMarquee : MonoBehaviour
{
    public Text textForMarquee;

    int xPosition;

    private float leftEdgePosx, rightEdgePosx;

    float scrollSpeed = 1.3f;
    float scrollingTextLengthFactor = 2.25f;

    Vector2 textPosition, textSize;

    public void StartMarquee(string marqueeTextValue)
    {
        textForMarquee.text = marqueeTextValue;
        textSize = textForMarquee.rectTransform.sizeDelta;
        // The width is 2.25 times the text's preferred width, so a preferredWidth of 200 gives a
        // rect 450 wide.
        textSize.x = textForMarquee.preferredWidth * scrollingTextLengthFactor;
        textForMarquee.rectTransform.sizeDelta = textSize;

        gameObject.SetActive(true);
        leftEdgePosx = -(textSize.x * 0.5f + 180);  // 180 is minimum width of the screen
        // For that 450-wide rect, leftEdgePosx is -(225 + 180) = -405 and rightEdgePosx is 405.
        rightEdgePosx = -(leftEdgePosx);

        textPosition = textForMarquee.rectTransform.localPosition;
        textPosition.x = rightEdgePosx;
        textForMarquee.rectTransform.localPosition = textPosition;
    }

    public void HideMarquee()
    {
        gameObject.SetActive(false);
    }

	void FixedUpdate()
    {
        textPosition = textForMarquee.rectTransform.localPosition;
        // The target lies past the left edge so MoveTowards keeps moving the text 1.3 units per
        // step. Once x drops below leftEdgePosx, the text wraps back to rightEdgePosx.
        textPosition.x = Mathf.MoveTowards(textPosition.x, leftEdgePosx * 1.5f, scrollSpeed);
        if (textPosition.x < leftEdgePosx)
        {
            textPosition.x = rightEdgePosx;
        }
        textForMarquee.rectTransform.localPosition = textPosition;
    }



}
