/*
 * Makes the logo bob and lets it fade out. On start it moves 0.2 units down and back in an endless
 * ping-pong lasting 3 s each way. HideText fades the image's alpha to 0 over 0.2 s.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;
using UnityEngine.UI;

public class Logo : RGMonoBehaviour
{
    public Image sprite;

    void Start()
    {
        // The target y is computed once from the start position, so the loop always moves between
        // the original height and 0.2 below it.
        Hashtable hash = new Hashtable(){
            {"y", transform.position.y - 0.2f},
            {"time", 3f},
            {"looptype", "pingPong"},
            {"easetype", iTween.EaseType.easeInOutQuad }
        };

        iTween.MoveTo(gameObject, hash);
    }

    public void HideText()
    {
        Hashtable hash = new Hashtable(){
            {"from", sprite.color},
            {"to", new Color(sprite.color.r,sprite.color.g,sprite.color.b,0)},
            {"time", 0.2f},
            {"onupdate", "OnColorUpdated" },
            {"oncomplete", "OnColorCompleted" }
        };

        iTween.ValueTo(gameObject, hash);
    }

    void OnColorUpdated(Color color)
    {
        sprite.color = color;
    }
}
