/*
 * Pressing T activates the restart text and runs a two-stage local animation. First the object
 * moves to x = -100 over 0.25 s while its y scale goes to 1; when that move completes, a 2 s move
 * to x = 8 follows. The ease types come from serialized fields.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TapToRestart : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI restartText;

    [SerializeField] private iTween.EaseType appearEase;
    [SerializeField] private iTween.EaseType showEase;
    [SerializeField] private iTween.EaseType hideEase;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.T))
        {
            // The only trigger here is this keyboard check. CommentThrow is public, so other code
            // can call it as well.
            CommentThrow();
        }
    }

    public void CommentThrow()
    {
        restartText.gameObject.SetActive(true);

        CommentAnimation();
    }

    void CommentAnimation()
    {
        // The "oncomplete" of this move chains into OnAppearComplete. The scale tween below has no
        // completion callback, so the second stage depends only on the move.
        iTween.MoveTo(gameObject, 
            iTween.Hash(
                "name", "Appear",
                "time", 0.25f,
                "easeType", appearEase,
                "x", -100f,
                
                "islocal", true,
                "oncomplete", "OnAppearComplete"
            )
        );
        iTween.ScaleTo(gameObject,
            iTween.Hash(
                    "name", "AppearS",
                    "time", 0.25f,
                    "easeType", appearEase,
                    "y", 1f,
                    "islocal", true
                )
            );
    }

    void OnAppearComplete()
    {
        iTween.MoveTo(gameObject, 
            iTween.Hash(
                "name", "Show",
                "time", 2f,
                "easeType", showEase,
                "x", 8f,
                "islocal", true
            )
    );
    }
}
