using GarnoNo.Haptic;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : RGMonoBehaviour
{
    [SerializeField] private RectTransform background;
    [SerializeField] private RectTransform soundButton;
    [SerializeField] private RectTransform hapticButton;
    [SerializeField] private RectTransform restoreButton;

    [SerializeField] private Button settingsButton;
    [SerializeField] private Button restoreUIButton;
    [SerializeField] private Button hapticUIButton;

    public bool IsSoundDisabled {
        get { return PlayerPrefs.GetInt("SoundSettingKey", 1) == 0; }
        set { PlayerPrefs.SetInt("SoundSettingKey", value ? 0 : 1); }
    }

    private bool isOpen;
#if UNITY_EDITOR || !UNITY_IOS
    void Start()
    {
        isOpen = false;
        AudioListener.volume = IsSoundDisabled ? 0f : 1f;

        restoreUIButton.interactable = false;
        hapticUIButton.interactable = false;
    }
#else
    void Start()
    {
        isOpen = false;
        AudioListener.volume = IsSoundDisabled ? 0f : 1f;

        restoreUIButton.interactable = true;
        hapticUIButton.interactable = true;
    }
#endif

    private void Open()
    {
        SoundManager.PlaySound(AudioTypes.SlideOpen); // sfx

        isOpen = true;

        settingsButton.interactable = false;

        iTween.Stop(gameObject);

        iTween.ValueTo(background.gameObject, iTween.Hash("from", background.sizeDelta, "to", new Vector2(226, background.sizeDelta.y), "time", 0.2f,
            "easetype", iTween.EaseType.easeOutBack, "onupdate", "OnBackgroundSizeUpdate", "onupdatetarget", gameObject));


        soundButton.gameObject.SetActive(true);
        iTween.ValueTo(soundButton.gameObject, iTween.Hash("from", soundButton.sizeDelta, "to", new Vector2(41f, 41f), "time", 0.15f, "delay", 0.05f,
            "easetype", iTween.EaseType.easeOutBack, "onupdate", "OnSoundButtonSizeUpdate", "onupdatetarget", gameObject));

        hapticButton.gameObject.SetActive(true);
        iTween.ValueTo(hapticButton.gameObject, iTween.Hash("from", hapticButton.sizeDelta, "to", new Vector2(41f, 41f), "time", 0.15f, "delay", 0.1f,
            "easetype", iTween.EaseType.easeOutBack, "onupdate", "OnHapticButtonSizeUpdate", "onupdatetarget", gameObject));

        restoreButton.gameObject.SetActive(true);
        iTween.ValueTo(restoreButton.gameObject, iTween.Hash("from", restoreButton.sizeDelta, "to", new Vector2(41f, 41f), "time", 0.15f, "delay", 0.15f,
            "easetype", iTween.EaseType.easeOutBack, "onupdate", "OnRestoreButtonSizeUpdate", "onupdatetarget", gameObject));

        iTween.RotateTo(settingsButton.gameObject, iTween.Hash("z", -45, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OnAnimationComplete", "oncompletetarget", gameObject));

        hapticButton.GetComponent<Animator>().SetBool("IsActive", !iOSHapticFeedback.Instance.IsDisabled);
        soundButton.GetComponent<Animator>().SetBool("IsActive", !IsSoundDisabled);
    }

    private void Close()
    {
        SoundManager.PlaySound(AudioTypes.SlideOpen); // sfx

        isOpen = false;

        settingsButton.interactable = false;

        iTween.Stop(gameObject);

        iTween.ValueTo(background.gameObject, iTween.Hash("from", background.sizeDelta, "to", new Vector2(0, background.sizeDelta.y), "time", 0.25f,
            "easetype", iTween.EaseType.easeInBack, "onupdate", "OnBackgroundSizeUpdate", "onupdatetarget", gameObject));

        iTween.ValueTo(soundButton.gameObject, iTween.Hash("from", soundButton.sizeDelta, "to", new Vector2(0f, 0f), "time", 0.15f, "delay", 0.1f,
            "easetype", iTween.EaseType.easeInBack, "onupdate", "OnSoundButtonSizeUpdate", "onupdatetarget", gameObject));

        iTween.ValueTo(hapticButton.gameObject, iTween.Hash("from", hapticButton.sizeDelta, "to", new Vector2(0f, 0f), "time", 0.15f, "delay", 0.05f,
            "easetype", iTween.EaseType.easeInBack, "onupdate", "OnHapticButtonSizeUpdate", "onupdatetarget", gameObject));

        iTween.ValueTo(restoreButton.gameObject, iTween.Hash("from", restoreButton.sizeDelta, "to", new Vector2(0f, 0f), "time", 0.15f, "delay", 0,
            "easetype", iTween.EaseType.easeInBack, "onupdate", "OnRestoreButtonSizeUpdate", "onupdatetarget", gameObject));

        iTween.RotateTo(settingsButton.gameObject, iTween.Hash("z", 0, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OnAnimationComplete", "oncompletetarget", gameObject));
    }

    void OnSoundButtonSizeUpdate(Vector2 value)
    {
        soundButton.sizeDelta = value;
    }

    void OnHapticButtonSizeUpdate(Vector2 value)
    {
        hapticButton.sizeDelta = value;
    }

    void OnRestoreButtonSizeUpdate(Vector2 value)
    {
        restoreButton.sizeDelta = value;
    }

    void OnBackgroundSizeUpdate(Vector2 value)
    {
        background.sizeDelta = value;
    }

    public void OnAnimationComplete()
    {
        if (!isOpen)
        {
            restoreButton.gameObject.SetActive(false);
            hapticButton.gameObject.SetActive(false);
            soundButton.gameObject.SetActive(false);
        }

        settingsButton.interactable = true;
    }

    public void OnSettingsButtonTap()
    {
        if (isOpen)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void OnHapticButtonTap() {
        iOSHapticFeedback.Instance.IsDisabled = !iOSHapticFeedback.Instance.IsDisabled;
        hapticButton.GetComponent<Animator>().SetBool("IsActive", !iOSHapticFeedback.Instance.IsDisabled);
    }

    public void OnMusicButtonTap()
    {
        IsSoundDisabled = !IsSoundDisabled;
        AudioListener.volume = IsSoundDisabled ? 0f : 1f;
        soundButton.GetComponent<Animator>().SetBool("IsActive", !IsSoundDisabled);
    }

    public void OnRestoreButtonTap()
    {
        PurchaseManager.Instance.RestorePurchases();
    }
}
