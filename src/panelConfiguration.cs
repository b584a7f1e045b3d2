/*
 * Controls one menu panel that slides in and out with a position tween, can scale as a pop-up, and
 * for top-sliding panels keeps a gallery's offline setting. Awake builds the tweens from the
 * inspector flags and finds child objects by path. ShowMenue starts the slide and sets onAir.
 * panelMovementFinished runs when the slide ends and hides the panel or opens its sub-menu. The
 * offline toggle is loaded from and saved to PlayerPrefs per gallery name, and turning it off
 * deletes that gallery's cached images.
 */
using UnityEngine;

public class panelConfiguration : MonoBehaviour
{
    public bool isGallery;
    public string galleryName;
    public UIGrid grid;
    public int sortOrder;
    public bool showOnlyIfLoggedIn;
    public bool adminOnly;
    public bool isApprovePage;
    public bool hidden;
    public bool fromTop;
    public TweenPosition tweenPos;
    public TweenScale tweenScale;
    public panelConfiguration subMenu;
    public panelConfiguration popMenu;
    public bool isPopUp;
    public int imageID;
    public GameObject panelBubble;
    /// <summary>
    /// Vertical offset of the hidden position; it is read from the bg sprite only for fromTop
    /// panels, so it is zero for all other panels.
    /// </summary>
    float height;
    /// <summary>
    /// True while the panel is shown or sliding in; panelMovementFinished checks it to decide
    /// whether to hide the panel.
    /// </summary>
    public bool onAir;
    public UIButton offlineCheckmark;
    UIToggle offlineToggle;
    public UISprite menuItem;

    void Awake()
    {
        if (transform.Find("offline"))
        {
            offlineCheckmark = transform.Find("offline").gameObject.GetComponent<UIButton>();
            offlineToggle = offlineCheckmark.GetComponent<UIToggle>();
        }

        // The position tween is created disabled so that it waits for ShowMenue, and its finish
        // callback runs panelMovementFinished.
        tweenPos = gameObject.AddComponent<TweenPosition>();
        tweenPos.enabled = false;
        tweenPos.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        tweenPos.AddOnFinished(panelMovementFinished);

        if (isPopUp)
        {
            // Only pop-ups get a scale tween here, and Close plays it in reverse.
            tweenScale = gameObject.AddComponent<TweenScale>();
            tweenScale.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            tweenScale.enabled = false;
        }
        if (fromTop)
        {
            height = transform.Find("bg").GetComponent<UISprite>().height;
        }
        if (isGallery)
        {
            grid = transform.Find("scrollview/grid").GetComponent<UIGrid>();
        }
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

    public void Close()
    {
        tweenScale.PlayReverse();
        onAir = false;
    }

    /// <summary>
    /// A hidden panel snaps to its hidden position: a height of 200 puts it at y = 200, and a panel
    /// that is not fromTop goes to y = 0.
    /// </summary>
    public void resetMenue(){
        if (!onAir)
        {
            transform.localPosition = new Vector3(0, height, 0);
        }
    }

    public void showArrow(bool show)
    {
        // Replays the sub-menu's arrowDown tween from its start, forward when showing and in
        // reverse when hiding.
        UITweener arrow = subMenu.transform.Find("arrowDown").GetComponent<UITweener>();
        arrow.ResetToBeginning();
        arrow.Play(show);
    }

    public void panelMovementFinished()
    {
        // After sliding out, a panel that is not fromTop is deactivated, and the releases panel
        // also discards its comment pages unless it is the current panel.
        if (!onAir && !fromTop)
        {
            if (name == "panel_Releases" && MenuSystem.currentPanel.gameObject != gameObject)
            {
                foreach (Transform oldPage in transform.Find("scrollview/commentStart"))
                {
                    // Destroy takes effect at the end of the frame, so removing children while
                    // iterating over the transform does not disturb the loop.
                    Destroy(oldPage.gameObject);
                }
            }
            if (gameObject.activeSelf)
            {
                NGUITools.SetActive(gameObject, false);
            }
        }
        else
        {
            // After sliding in, and always for a fromTop panel, the sub-menu is activated and its
            // arrow is shown.
            if (subMenu)
            {
                NGUITools.SetActive(subMenu.gameObject, true);
                showArrow(true);
            }
            if (isGallery)
            {
                if (grid != null)
                {
                }
            }
        }
    }

    public void clearPanel()
    {
        Debug.Log("clear " + this.gameObject.name);
    }

    public void updateOfflineButton(bool offline)
    {
        if (offline)
        {
            offlineToggle.Set(true, true);
        }
        else
        {
            offlineToggle.Set(false, true);
        }
    }

    public void OpenMenu()
    {
        // Shows the panel when it is hidden and hides it when it is shown.
        ShowMenue(!onAir);
    }

    public void ShowMenue(bool show = true)
    {
        // Hiding a panel that is already hidden does nothing, while showing a panel that is
        // already shown replays the slide forward.
        if (!onAir && !show) return;

        if (gameObject.name == "panel_Login")
        {
            GameObject helper = transform.Find("input/inputEmail/loginBlink").gameObject;
            if (helper)
            {
                helper.SetActive(false);
            }
        }

        Vector3 start = new Vector3(0, 0, 0);
        Vector3 off = new Vector3(0, height, 0);

        // The tween runs from the hidden offset to the origin, so Play(true) slides the panel in
        // and Play(false) slides it out over 0.3 seconds; onAir changes before the slide ends.
        tweenPos.from = off;
        tweenPos.to = start;
        tweenPos.duration = .3f;
        tweenPos.Play(show);
        onAir = show;

        // Offline handling follows the gallery of MenuSystem.currentPanel, not this panel's own
        // galleryName, which the local variable hides.
        if (fromTop && MenuSystem.currentPanel.isGallery)
        {
            string galleryName = MenuSystem.currentPanel.galleryName;

            if (onAir)
            {
                Debug.Log("update offline button");
                // Opening shows the stored setting: a stored 1 under "offline_" plus the gallery
                // name checks the toggle, and any other value, or no value, clears it.
                if (PlayerPrefs.GetInt("offline_" + galleryName) == 1)
                {
                    offlineToggle.Set(true, true);
                }
                else
                {
                    offlineToggle.Set(false, true);
                }
            }
            else
            {
                // Closing saves the toggle state, and when the toggle is off the gallery's folder
                // under persistentDataPath/images is emptied first.
                bool state = offlineToggle.value;
                Debug.Log("set offline status for " + galleryName + " to: " + state);
                if (!state)
                {
                    string imagepath = Application.persistentDataPath + "/images/" + galleryName + "/";
                    StaticTools.DeleteFolderContent(imagepath);
                }
                
                PlayerPrefs.SetInt("offline_" + galleryName, state ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

}
