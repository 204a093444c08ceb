/*
 * On the first screen touch, or a Hide call, this closes the menu buttons and fades the canvas
 * group from 1 to 0 over 0.5 s. It then deactivates itself and starts the game. The isAnimating
 * flag blocks further Hide calls and touch handling while the fade runs.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class StartMenu : RGMonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private MenuButtons menuButton;
    private bool isAnimating = false;


    // Start is called before the first frame update
    void Start()
    {
        isAnimating = false;
    }

    public void Hide()
    {
        if (isAnimating) return;
        isAnimating = true;
        menuButton.Close();

        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 1f,
                "to", 0f,
                "time", 0.5f,
                "easetype", iTween.EaseType.linear,
                "onUpdate", "OnAlphaUpdate",
                "oncomplete", "OnCloseCompleted"
            )
        );
    }

    public void Update()
    {
        if (isAnimating) return;
        
        if (InputManager.ScreenTouchDown)
        {
            Hide();
        }
    }

    void OnAlphaUpdate(float value)
    {
        canvasGroup.alpha = value;
    }


    void OnCloseCompleted()
    {
        gameObject.SetActive(false);
        // The game starts only after the fade has finished.
        GameManager.Instance.StartGame();
    }
}
