/*
 * Builds the horizontal car market and keeps it in step with the selected car. InitializeUI
 * creates one MarketCarItem per car detail and gives each its list index, this handler and the
 * ruby bonus button. It then jumps the scroll view to the selected car. Items call back into
 * UpdateUI and ScrollToSelected after a selection. UpdateUI refreshes the random-unlock button and
 * every item, and UnlockRandomPressed spends the random price on one locked ruby car.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketHandler : MonoBehaviour {
    [SerializeField] private Transform contentTransform;
    public UnityEngine.Events.UnityAction<int> OnSelectionChange;
    /// <summary>
    /// Indexed the same as the car details list, so SelectedCarIndex also indexes this list; it is
    /// null until InitializeUI runs.
    /// </summary>
    List<MarketCarItem> marketButtons;
    [SerializeField] MarketCarItem marketButtonTemplate;
    [SerializeField] private RubyBonusButton rubyBonusButton;
    [SerializeField] private UnlockRandomButton unlockRandomButton;
    [SerializeField] private TextMeshProUGUI randomUnlockPriceText;
    [SerializeField] private TextMeshProUGUI randomText;
    ScrollRect scrollRect;
    // Start is called before the first frame update
    void Start() {
        scrollRect = GetComponent<ScrollRect>();
    }

    private void OnEnable() {
        UpdateUI();
    }

    public void InitializeUI() {
        randomUnlockPriceText.text = $"{GameManager.Instance.GameSettings.RandomUnlockPrice}";
        marketButtons = new List<MarketCarItem>();
        var carDetails = CarUserDataManager.Instance.carDetails.List;

        var i = 0;
        var itemPhase = 0f;
        // Each item starts its bobbing 0.1 of a cycle after the previous one, so items 0 to 9 span
        // one full cycle.
        var phasingStep = 0.1f;

        foreach (var setup in carDetails) {
            var button = Instantiate(marketButtonTemplate);
            button.transform.SetParent(contentTransform);
            button.transform.localScale = Vector3.one;
            button.Index = i++;
            button.Handler = this;
            button.RubyBonus = rubyBonusButton;
            marketButtons.Add(button);
            button.Setup(setup, itemPhase);
            itemPhase += phasingStep;
        }

        // The first positioning is immediate rather than animated.
        StartCoroutine(HandleScroll(false));
    }

    public void ScrollToSelected() {
        StartCoroutine(HandleScroll());
    }

    IEnumerator HandleScroll(bool withAnim = true) {
        var button = marketButtons[CarUserDataManager.Instance.SelectedCarIndex];
        // Gives the selected item UI focus, then waits for the end of the frame so layout is done
        // before the scroll position is set.
        button.GetComponent<Selectable>().Select();
        yield return new WaitForEndOfFrame();

        // Maps the selected index to a normalized scroll position, clamping the first and last 1.5
        // items; with 10 cars the range is 1.5 to 7.5, so index 4 gives (4 - 1.5) / 6 ≈ 0.42 and
        // index 0 gives 0.
        var middlePointCarIndex = 1.5f;
        float minScroll = middlePointCarIndex;
        var maxScroll = marketButtons.Count - middlePointCarIndex - 1f;

        if (withAnim) {
            // iTween calls OnScrollUpdate by name on each step with the tweened value.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", scrollRect.horizontalNormalizedPosition,
                "to", Mathf.InverseLerp(minScroll, maxScroll, CarUserDataManager.Instance.SelectedCarIndex),
                "time", .5f,
                "easetype", iTween.EaseType.easeOutSine,
                "onupdate", "OnScrollUpdate"
            ));
        }
        else {
            scrollRect.horizontalNormalizedPosition =
                Mathf.InverseLerp(minScroll, maxScroll, CarUserDataManager.Instance.SelectedCarIndex);
        }

        scrollRect.Rebuild(CanvasUpdate.LatePreRender);
    }

    void OnScrollUpdate(float val) {
        scrollRect.horizontalNormalizedPosition = val;
    }

    public void UpdateUI() {
        // The random-unlock button is refreshed even when the market is inactive or not built yet,
        // while the item refresh needs both.
        var canAfford = GameManager.Instance.CanAfford(GameManager.Instance.GameSettings.RandomUnlockPrice);
        if (unlockRandomButton != null) {
            unlockRandomButton.SetAffordState(canAfford);
        }

        if (marketButtons == null || gameObject == null || !gameObject.activeInHierarchy) {
            return;
        }
        
        foreach (var button in marketButtons) {
            if (button != null) {
                button.UpdateButton();
            }
        }
    }

    public void UnlockRandomPressed() {
        if (unlockRandomButton.CanAfford()) {
            SoundManager.PlaySound(AudioTypes.UnlockCar);
            // Candidates are locked ruby cars; the random price is spent only when GetRandom
            // returned a car, which UnlockItem then selects.
            var toUnlock = marketButtons.Where(o => o.IsEligibleForRandom);
            var car = toUnlock.GetRandom();
            if (car != null && GameManager.Instance.SpendCurrency(GameManager.Instance.GameSettings.RandomUnlockPrice)) {
                car.UnlockItem();
            }

            UpdateUI();
            ScrollToSelected();
        }
        else {
            // Not enough currency: the bonus button shakes and an error sound plays.
            rubyBonusButton.Shake();
            SoundManager.PlaySound(AudioTypes.Error);
        }
    }
}
