/*
 * Runs the background settings panel. Floor, window and wall toggles each open their own panel,
 * and the first open or close of a panel builds its swatch buttons from DataManager.LoadSign. Each
 * ConfigButton's action goes to ConfigButton_action. That handler applies the sprite to
 * background, hides the loader and replays a fading label message. Return shuts every panel,
 * restores the menu and hides the message at once. A press on this object turns all three toggles
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfigButtonEvent : MonoBehaviour, IPointerDownHandler
{
    public Toggle button_Floor;
    public Toggle button_Window;
    public Toggle button_Wall;
    public Button button_Return;
    public GameObject panal_Parent;
    public GameObject panal_Menu;
    public GameObject panal_Floor;
    public GameObject panal_Window;
    public GameObject panal_Wall;
    public GameObject panal_LittleWindows;
    public Image background;
    public Image warningImage;
    /// <summary>
    /// One flag per category so each list is built once for this instance, however often its panel
    /// is toggled.
    /// </summary>
    bool firstTime_ShowWall = true;
    bool firstTime_ShowFloor = true;
    bool firstTime_ShowWindow = true;

    IEnumerator warningFade;
    // Start is called before the first frame update
    void Start()
    {
        button_Floor.onValueChanged.AddListener(ShowFloor);
        button_Window.onValueChanged.AddListener(ShowWindow);
        button_Wall.onValueChanged.AddListener(ShowWall);
        button_Return.onClick.AddListener(Return);
        // warningFade holds the message fade so it can be stopped and replaced when another swatch is
        // applied.
        warningFade = Show(warningImage);


    }


    /// <summary>
    /// Closes the three categories through their handlers, so tab colours reset too, then swaps
    /// back to the menu and blanks the message without waiting for its fade.
    /// </summary>
    private void Return()
    {
        ShowWall(false);
        ShowFloor(false);
        ShowWindow(false);
        panal_Parent.SetActive(false);
        panal_Menu.SetActive(true);
        ProductsController.Instance.execute = true;
        warningImage.color = new Color(0, 0, 0, 0);
        Text text = warningImage.transform.GetChild(0).GetComponent<Text>();
        text.color = new Color(1, 1, 1, 0);
    }

    private void ShowWall(bool b)
    {
        panal_Wall.SetActive(b);
        button_Wall.isOn = b;
        // Runs on close as well as open, so even the first close builds the list.
        ShowTheList(ref firstTime_ShowWall, "wall", panal_Wall);
        if (b)
        {
            button_Wall.transform.GetChild(2).GetComponent<Image>().color = Color.white;
        }
        else
        {
            button_Wall.transform.GetChild(2).GetComponent<Image>().color = new Color(0.47f, 0.47f, 0.47f);
        }
    }

    void ShowFloor(bool b)
    {
        button_Floor.isOn = b;
        panal_Floor.SetActive(b);
        ShowTheList(ref firstTime_ShowFloor, "floor", panal_Floor);
        if (b)
        {
            button_Floor.transform.GetChild(2).GetComponent<Image>().color = Color.white;
        }
        else
        {
            button_Floor.transform.GetChild(2).GetComponent<Image>().color = new Color(0.47f, 0.47f, 0.47f);
        }

    }

    void ShowWindow(bool b)
    {
        button_Window.isOn = b;
        panal_Window.SetActive(b);
        ShowTheList(ref firstTime_ShowWindow, "curtain", panal_Window);
        if (b)
        {
            button_Window.transform.GetChild(2).GetComponent<Image>().color = Color.white;
        }
        else
        {
            button_Window.transform.GetChild(2).GetComponent<Image>().color = new Color(0.47f, 0.47f, 0.47f);
        }

    }

    void ShowTheList(ref bool firstTime, string house_option, GameObject panal)
    {
        if (firstTime)
        {
            List<SubMaxFile> subMaxFiles = DataManager.Instance.LoadSign(house_option);
            int index = 1;
            foreach (var item in subMaxFiles)
            {
                // Buttons go under the panel's first descendant chain, the same object whose
                // ToggleGroup they join, so only one swatch per category can be on.
                GameObject newButton = Instantiate(Resources.Load<GameObject>("Button"), panal.transform.GetChild(0).GetChild(0).GetChild(0), false);
                ConfigButton configButton = newButton.GetComponent<ConfigButton>();
                configButton.index = item.index;
                configButton.name = item.name;
                configButton.house_option = house_option;
                configButton.littleWindowsController = panal_LittleWindows;
                StartCoroutine(LoadImage(newButton, item.icon));
                // Labels are the panel's title text plus a running number from 1, so a title
                // "Wall" gives "Wall1", "Wall2" and so on.
                string IDname = panal.transform.GetChild(1).GetChild(0).GetComponent<Text>().text + index++;
                configButton.transform.GetChild(1).GetComponent<Text>().text = IDname;
                configButton.IDname = IDname;
                configButton.action += ConfigButton_action;
                configButton.GetComponentInChildren<Toggle>(true).group = panal.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<ToggleGroup>();
                // ConfigButton.Start, which hooks the toggle listener, runs after this, so
                // switching the default on here loads no image; that is why its label colour is
                // set by hand.
                configButton.GetComponentInChildren<Toggle>(true).isOn = item.isDefault;
                if (item.isDefault)
                {
                    configButton.transform.GetChild(1).GetComponent<Text>().color = new Color(0.12f, 0.5f, 255f);
                }
            }
            firstTime = false;
        }
    }

    private void ConfigButton_action(Sprite picture, string label)
    {
        background.sprite = picture;

        panal_LittleWindows.GetComponent<LittleWindowsController>().LoadingShow(false, 0);
        // A coroutine run to its end or stopped cannot be restarted from the top, so a fresh Show
        // enumerator replaces the old one each time.
        StopCoroutine(warningFade);
        warningFade = Show(warningImage);
        ChangeWarning();
        warningImage.transform.GetChild(0).GetComponent<Text>().text = "更改为  " + label;
    }
    public void ChangeWarning()
    {
        StartCoroutine(warningFade);
    }
    /// <summary>
    /// Resets both colours to clear, fades in, holds two seconds, then fades out. At 60 fps the
    /// image closes about a tenth of its gap to 0.5 alpha per frame, and snaps to its final colours
    /// once it passes 0.45.
    /// </summary>
    IEnumerator Show(Image warningImage)
    {
        warningImage.color = new Color(0f, 0f, 0, 0f);
        Text text = warningImage.transform.GetChild(0).GetComponent<Text>();
        text.color = new Color(1f, 1, 1, 0);
        // The loop ends only after the snap, since the image alpha only reaches 0.5 through it.
        while (warningImage.color.a < 0.5f || text.color.a < 0.9f)
        {
            warningImage.color = Color.Lerp(warningImage.color, new Color(0, 0, 0, 0.5f), Time.deltaTime * 6);
            text.color = Color.Lerp(text.color, new Color(1, 1, 1, 1), Time.deltaTime * 12);
            if (warningImage.color.a > 0.45f)
            {
                warningImage.color = new Color(0, 0, 0, 0.5f);
                text.color = new Color(1, 1, 1, 1);

            }
            yield return null;
        }
        yield return new WaitForSeconds(2);

        // Fades out twice as fast as it faded in, snapping fully clear once the image alpha drops
        // below 0.05.
        while (warningImage.color.a > 0.01f || text.color.a > 0.01f)
        {
            warningImage.color = Color.Lerp(warningImage.color, new Color(0, 0, 0, 0), Time.deltaTime * 8);
            text.color = Color.Lerp(text.color, new Color(1f, 1, 1, 0), Time.deltaTime * 16);
            if (warningImage.color.a < 0.05)
            {
                warningImage.color = new Color(0, 0, 0, 0);
                text.color = new Color(1, 1, 1, 0);
            }

            yield return null;
        }
    }

    IEnumerator LoadImage(GameObject go, string path)
    {
        path = DataManager.Instance.GetTheHttp(path, 150);
        WWW www = new WWW(path);
        while (!www.isDone)
        {
            yield return null;
        }
        go.transform.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        // Clears the material of the first Image found in the button's own hierarchy once its icon
        // arrives.
        go.GetComponentInChildren<Image>().material = null;
    }

    /// <summary>
    /// Any press on this object closes whichever category is open, through each toggle's change
    /// handler.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        button_Floor.isOn = false;
        button_Window.isOn = false;
        button_Wall.isOn = false;
    }
}
