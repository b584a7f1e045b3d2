using UnityEngine;
using System.Collections;

/// <summary>
/// Enters the viewer from the menu, with a device chosen by drop or a post handed in by a deep link.
/// Sits on the API object, so it lives on in the viewer scene.
/// </summary>
public class LORDATO : MonoBehaviour {

    public GameObject loading;
    public SimpleJSON.JSONNode deepLinkExplore;

    public void PopUpMenu(bool show, GameObject item) {
        panelConfiguration popUp = MenuSystem.currentPanel.popMenu;
        if (show) {
            Debug.Log("pop up for " + item.name);
            NGUITools.SetActive(popUp.gameObject, true);
            popUp.tweenScale.from = Vector3.zero;
            popUp.tweenScale.to = Vector3.one;
            popUp.tweenScale.PlayForward();
            popUp.tweenScale.ResetToBeginning();
            popUp.onAir = true;
        } else {
            popUp.Close();
        }
    }

    /// <summary>
    /// An empty device keeps the saved one.
    /// </summary>
    public void EnterLordato(string device) {
        if (!string.IsNullOrEmpty(device)) {
            MyDeviceSettings.device = device;
            PlayerPrefs.SetString("myDevice", device);
        }
        StartCoroutine(EnterLordatoIE());
    }

    IEnumerator EnterLordatoIE() {
        NGUITools.SetActive(loading, true);
        FindObjectOfType<MenuSystem>().EnterVrMode();

        while (API.sceneIndex != 1 || !API.sceneLoaded) {
            yield return null;
        }
        yield return StartCoroutine(API.Instance.EnableViewer());
        NGUITools.SetActive(loading, false);

        // The post is built once, then forgotten.
        if (deepLinkExplore != null) {
            int id = int.Parse(deepLinkExplore["id"]);
            Debug.Log("explore post: " + id);
            vrView post = System.Array.Find(Resources.FindObjectsOfTypeAll<vrView>(), view => view.id == id);
            if (post != null && post.isLocked()) {
                Debug.Log("locked");
            } else {
                FindObjectOfType<localAPI>().BuildViewByID(id);
            }
            deepLinkExplore = null;
        }
    }

    void DragExplore(GameObject check) {
        if (check.name == "checkCardboard") {
            EnterLordato("cardboard");
        } else if (check.name == "checkSinglecam") {
            EnterLordato("singlecam");
        }
    }
}
