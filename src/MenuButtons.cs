/*
 * Animates the main menu buttons in and out and wires them to popups, purchases and notifications.
 * Start slides every button in with a stagger. It then sets the badges and the ads button from the
 * current state and subscribes to currency and ad-removal events. List positions carry meaning:
 * leftButtons[0] is tied to currency, leftButtons[2] to ads and rightButtons[0] to missions.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.NiceVibrations;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class MenuButtons : RGMonoBehaviour {
    [SerializeField] List<MenuButtonItem> leftButtons;
    [SerializeField] List<MenuButtonItem> rightButtons;

    [SerializeField] MissionsPopup missionsPopupTemplate;
    [SerializeField] PopupMarket popupMarketTemplate;
    [SerializeField] Currency currency;

    void Start() {
        for (int i = 0; i < leftButtons.Count; i++) {
            var button = leftButtons.ElementAt(i);
            // Left buttons start 0.1 seconds apart and right ones 0.05 later, so 0, 0.1, 0.2 on
            // the left interleave with 0.05, 0.15 on the right.
            button.Show(i * .1f);
        }

        for (int i = 0; i < rightButtons.Count; i++) {
            var button = rightButtons.ElementAt(i);
            button.Show(i * .1f + .05f);
        }

        if (MissionsManager.Instance.GetUnclaimedMissionCount() > 0) {
            // Show notifications
            rightButtons.ElementAt(0).ShowNotification();
        }
        
        if (!PurchaseManager.Instance.HasAds) {
            DisableAdsButton();
        }

        // The badge shows from 1000 currency upward and is checked again on every currency update.
        if (CarUserDataManager.Instance.Currency >= 1000) {
            leftButtons.ElementAt(0).ShowNotification();
        }

        currency.OnCurrencyUpdate += () => {
            if (CarUserDataManager.Instance.Currency >= 1000) {
                leftButtons.ElementAt(0).ShowNotification();
            }
            else {
                leftButtons.ElementAt(0).HideNotification();
            }
        };

        PurchaseManager.Instance.OnAdsRemoved += OnAdsRemoved;
    }

    private void DisableAdsButton() {
        leftButtons.ElementAt(2).DisableButton();
    }

    public void OnInstagramButtonTap() {
        Application.OpenURL("instagram://user?username=examplebrandtwo");

        var carDetails = CarUserDataManager.Instance.carDetails.List;
        // Unlocks, directly in the car data, the first social car whose key differs from the ruby
        // key.
        var unlocked = carDetails.FirstOrDefault(o =>
            o.UnlockType == CarUnlockType.LikeSocial && o.Key != "CarInstagramRuby");

        if (unlocked != null) {
            unlocked.IsUnlocked = true;
        }
        else {
            Debug.LogWarning("Instagram car could not be found in carDetails!");
        }
    }

    public void OnReviewButtonTap() {
        GameManager.Instance.RequestReview(false);
    }

    public void OnLeaderboardButtonTap() {
        GameCenterManager.Instance.ShowLeaderboard();
    }

    public void OnCarMarketButtonTap() {
        var c = Instantiate(popupMarketTemplate);
        // The popup is shown before Init is called on it.
        PopupManager.Instance.Show(c, 0);
        c.Init();
    }

    public void OnMissonsButtonTap() {
        var c = Instantiate(missionsPopupTemplate);
        // When the missions popup closes, the badge is hidden only if no unclaimed missions
        // remain.
        c.OnClose += x => {
            if (MissionsManager.Instance.GetUnclaimedMissionCount() <= 0) {
                rightButtons.ElementAt(0).HideNotification();
            }
        };
        PopupManager.Instance.Show(c, 0);
        c.Init(0.1f);
    }

    public void OnNoAdsButtonTap() {
        PurchaseManager.Instance.RemoveAds();
    }

    void OnAdsRemoved(PurchaseEventArgs purchaseEventArgs) {
        // Checks HasAds again rather than relying on the purchase event alone.
        if (!PurchaseManager.Instance.HasAds) {
            DisableAdsButton();
        }
    }

    public void OnDisable() {
        // Guards against the purchase manager already being gone when this object is disabled.
        if (PurchaseManager.Instance != null) {
            PurchaseManager.Instance.OnAdsRemoved -= OnAdsRemoved;
        }
    }

    public void Close() {
        for (int i = 0; i < leftButtons.Count; i++) {
            var button = leftButtons.ElementAt(i);
            // Left buttons leave to x = -140 and right ones to 140, with the same stagger as
            // Start.
            button.Hide(i * .1f, -140);
        }

        for (int i = 0; i < rightButtons.Count; i++) {
            var button = rightButtons.ElementAt(i);
            button.Hide(i * .1f + .05f, 140f);
        }
    }
}
