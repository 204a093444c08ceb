/*
 * Fires the animator's NewBest trigger whenever a 2D collider tagged Car enters this object's
 * trigger collider.
 */
using UnityEngine;
using GarnoNo;

public class HighScoreLine : MonoBehaviour
{
    [SerializeField]
    private Animator highscoreAnimator;
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Car"))
        {
            StartAnimation();
        }
    }

    void StartAnimation()
    {
        highscoreAnimator.SetTrigger("NewBest");
    }
}
