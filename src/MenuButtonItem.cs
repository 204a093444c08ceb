/*
 * Slides a single menu button horizontally and pops a notification badge on it. Show and Hide both
 * cancel any running tween on the button. They animate anchoredPosition along x only, keeping y,
 * through OnMoveButton, which iTween invokes by name. The badge methods do nothing when no badge
 * is assigned.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuButtonItem : RGMonoBehaviour {
    [SerializeField] GameObject notificationIcon;
    public void Show(float delay) {
        // Stopping first keeps a Show started during a Hide from fighting the earlier tween.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", rectTransform.anchoredPosition,
            "to", new Vector2(0, rectTransform.anchoredPosition.y),
            "time", .2f,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutBack,
            "islocal", true,
            "onupdate", "OnMoveButton"
        ));
    }

    public void ShowNotification() {
        if (notificationIcon == null) {
            return;
        }
        
        notificationIcon.SetActive(true);
        iTween.Stop(notificationIcon);
        // The badge pops to full scale with an overshooting ease; its earlier tween is stopped
        // first so that repeated calls restart cleanly.
        iTween.ScaleTo(notificationIcon, iTween.Hash(
            "scale", Vector3.one,
            "time", .25f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutBack        
        ));
    }

    public void HideNotification() {
        if (notificationIcon == null) {
            return;
        }
        iTween.Stop(notificationIcon);
        notificationIcon.SetActive(false);
    }
    
    public void Hide(float delay, float destX)
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", rectTransform.anchoredPosition,
            "to", new Vector2(destX, rectTransform.anchoredPosition.y),
            "time", .2f,
            "delay", delay,
            "easetype", iTween.EaseType.easeInBack,
            "islocal", true,
            "onupdate", "OnMoveButton"
        ));
    }

    void OnMoveButton(Vector2 position) {
        rectTransform.anchoredPosition = position;
    }

    public void DisableButton() {
        // Expects a Button component on the same object.
        GetComponent<Button>().interactable = false;
    }

    public void EnableButton() {
        GetComponent<Button>().interactable = true;
    }
}
