/*
 * Builds and drives the 80-number keno board as a grid of Toggle children under numberSelect, each
 * named by its own number. Every other method finds cells by that name, so initNumberGrid must run
 * first. PrepareForDraw locks input, UpdateNumberBgForDraw marks hits and misses during a draw,
 * and ResetNumberGrid undoes both.
 */
using UnityEngine;
using UnityEngine.UI;
public class NumberGridHandler : MonoBehaviour {
    public delegate void Number_toggled(GameObject btnToggled);

    public GameObject[] breakingNumberPrefab;
    public GameObject numberPrefab;
    public Sprite greenBG;
    public Sprite goldBG;            
    public RectTransform numberSelect;

    private void Start()
    {
        // Ten columns by eight rows gives exactly 80 cells, one for each keno number.
        var width = numberSelect.rect.width/10;
        var height = numberSelect.rect.height/8;
        
        gameObject.GetComponent<GridLayoutGroup>().cellSize = new Vector2(width,height);
        LayoutRebuilder.MarkLayoutForRebuild(numberSelect);
    }
    
    public void initNumberGrid(Number_toggled numToggleDelegate,int[] RandomNumberSet)
    {
        // Each cell is named "1" to "80"; FindChild lookups below depend on these names.
        for (var i = 1; i <= 80; i++)
        {
            var number = Instantiate(numberPrefab);
            number.transform.SetParent(numberSelect.transform, false);
            number.transform.localScale = Vector3.one;
            number.name = string.Empty + i;

            number.transform.GetChild(1).transform.GetComponent<Text>().text = string.Empty + i;
            // number is declared inside the loop body, so each listener captures its own cell. It
            // fires on every value change, both on and off.
            number.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool c){numToggleDelegate(number);});
            // RandomNumberSet must hold at least 80 slots; afterwards it contains 1 to 80 in
            // order.
            RandomNumberSet[(i - 1)] = i;
        }
    }

    public GameObject getNumberGameObject(int number)
    {
        // number must be between 1 and 80 with the grid already built; otherwise FindChild finds
        // nothing and the .gameObject access throws.
        return numberSelect.gameObject.transform.FindChild(string.Empty + number).gameObject;
    }

    public void UpdateNumberBgForDraw(int number,bool isHit)
    {
        var num = numberSelect.gameObject.transform.FindChild(string.Empty + number).gameObject;
        if(isHit)
        {
            num.transform.GetChild(0).GetComponent<Image>().sprite = goldBG;
        }
        else
        {
            num.GetComponent<Image>().enabled = false;
            // The int overload of Random.Range excludes its maximum, so indexes 0 to 2 are picked
            // and breakingNumberPrefab needs at least three entries.
            Instantiate(breakingNumberPrefab[UnityEngine.Random.Range(0, 3)], num.transform.position, Quaternion.identity);
        }
    }

    public void PrepareForDraw()
    {
        foreach (Transform child in numberSelect.transform)
        {
            child.gameObject.GetComponent<Toggle>().interactable = false;
        }
    }

    public void SetNumberToggleToOn(int number)
    {
        var numberToggle = numberSelect.FindChild(string.Empty + number).gameObject.GetComponent<Toggle>();
        numberToggle.isOn = true;
    }

    public void ResetNumberGrid()
    {
        foreach (Transform child in numberSelect.transform)
        {
            // Setting isOn raises onValueChanged when the value changes, so the initNumberGrid
            // delegate runs for every toggle that was on.
            child.gameObject.GetComponent<Toggle>().isOn = false;
            child.gameObject.GetComponent<Toggle>().interactable = true;
            child.gameObject.GetComponent<Image>().enabled = true;
            child.transform.GetChild(0).GetComponent<Image>().sprite = greenBG;
        }
    }                                                                                                       
}
