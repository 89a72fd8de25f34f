/*
 * Drives an item picker with four categories whose item names come from comma-separated
 * PlayerPrefs lists, loading one sprite per name from Resources. Each category's sprites sit under
 * a one-letter key, and the same key names the PlayerPrefs int that holds that category's chosen
 * index. Tab presses switch category and restore its saved index, and the arrows step through
 * items. Every change passes through updateItem, which shows the sprite, saves the index and
 * enables an arrow only where a neighbour exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuItemScript : MonoBehaviour
{
    private Sprite[] playersImg;
    private Sprite[] fieldsImg;
    private Sprite[] ballsImg;
    private Sprite[] decorsImg;

    public RectTransform[] tabs;

    private Sprite[] selectedArray;
    private Dictionary<string, Sprite[]> arrays;

    private int selectedIndex;
    private string selectedArrayString;

    private string previousTab;

    private Image img;
    public Button rightArrow;
    public Button leftArrow;

    void Start()
    {
        // An empty or missing list splits to a single empty name, so each array has at least one
        // slot.
        string[] players = PlayerPrefs.GetString("players").Split(',');
        string[] fields = PlayerPrefs.GetString("fields").Split(',');
        string[] balls = PlayerPrefs.GetString("balls").Split(',');
        string[] decors = PlayerPrefs.GetString("decors").Split(',');
        
        playersImg = new Sprite[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            playersImg[i] = Resources.Load<Sprite>("items/players/" + players[i]);
        }

        fieldsImg = new Sprite[fields.Length];
        for (int i = 0; i < fields.Length; i++)
        {
            fieldsImg[i] = Resources.Load<Sprite>("items/fields/" + fields[i]);
        }

        ballsImg = new Sprite[balls.Length];
        for (int i = 0; i < balls.Length; i++)
        {
            ballsImg[i] = Resources.Load<Sprite>("items/balls/" + balls[i]);
        }

        decorsImg = new Sprite[decors.Length];
        for (int i = 0; i < decors.Length; i++)
        {
            decorsImg[i] = Resources.Load<Sprite>("items/decors/" + decors[i]);
        }

        img = GetComponent<Image>();

        arrays = new Dictionary<string, Sprite[]>();
        arrays.Add("p", playersImg);
        arrays.Add("f", fieldsImg);
        arrays.Add("b", ballsImg);
        arrays.Add("d", decorsImg);

        selectedArrayString = "p";
        selectedArray = arrays[selectedArrayString];
        // The saved index is used as is, so it must be less than the array's length for updateItem
        // to work.
        selectedIndex = PlayerPrefs.GetInt(selectedArrayString);
        updateItem();

        previousTab = "p";
        // The selected tab sits at x -17; updateTab moves the others to -26.
        tabs[0].anchoredPosition = new Vector2(-17, tabs[0].anchoredPosition.y);

    }

    public void rightArrowPressed()
    {
        // There is no bounds check here: the right arrow is non-interactable at the last item, and
        // that keeps the index in range.
        selectedIndex++;
        updateItem();
    }

    public void leftArrowPressed()
    {
        selectedIndex--;
        updateItem();
    }

    public void tabPressed(string s)
    {
        selectedArrayString = s;
        selectedArray = arrays[s];
        selectedIndex = PlayerPrefs.GetInt(s);
        updateTab(s);
        updateItem();

    }

    private void updateTab(string s)
    {

        // Reselecting the current tab leaves all positions untouched.
        if (!s.Equals(previousTab))
        {
            // The tabs array must be ordered players, fields, balls, decors to match the keys
            // below.
            foreach (RectTransform t in tabs)
            {
                t.anchoredPosition = new Vector2(-26, t.anchoredPosition.y);
            }

            if (s.Equals("p"))
            {
                tabs[0].anchoredPosition = new Vector2(-17, tabs[0].anchoredPosition.y);
            }
            else if (s.Equals("f"))
            {
                tabs[1].anchoredPosition = new Vector2(-17, tabs[1].anchoredPosition.y);
            }
            else if (s.Equals("b"))
            {
                tabs[2].anchoredPosition = new Vector2(-17, tabs[2].anchoredPosition.y);
            }
            else if (s.Equals("d"))
            {
                tabs[3].anchoredPosition = new Vector2(-17, tabs[3].anchoredPosition.y);
            }


            previousTab = s;
        }

    }

    private void updateItem()
    {
        // With a single item both arrows end up disabled, because index 0 is also the last index.
        if (selectedIndex == selectedArray.Length - 1)
        {
            rightArrow.interactable = false;
        }
        else
        {
            rightArrow.interactable = true;
        }

        if (selectedIndex == 0)
        {
            leftArrow.interactable = false;
        }
        else
        {
            leftArrow.interactable = true;
        }

        img.sprite = selectedArray[selectedIndex];
        PlayerPrefs.SetInt(selectedArrayString, selectedIndex);
    }
}
