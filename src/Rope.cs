/*
 * Stretches a sprite rope from this object toward a pin and turns it to face that pin. The first
 * attach grows the rope with a short iTween animation, and later calls set its height directly.
 * The shadow sprite copies the rope's size and sorting layer and is kept 0.09 units below it every
 * frame. When the attach animation ends, the stored pin is told that the rope is connected.
 */
using UnityEngine;
using GarnoNo;
 
public class Rope : RGMonoBehaviour 
{
    float animatedHeight;
    Pin pinToConnect;

    [SerializeField]
    SpriteRenderer ropeShadow;



    public void CalculateForPin(Pin pinToConnect, bool isFirst) 
    {
        this.pinToConnect = pinToConnect;
        Vector3 pinPos = pinToConnect.transform.position;
        Vector3 dif = transform.position - pinPos;
        // Only x and y count, so any z difference is ignored. For example, a difference of (3, 4,
        // 7) gives a length of 5.
        float length = Mathf.Sqrt(dif.x * dif.x + dif.y * dif.y);

        if (isFirst) AnimateToPin(length);
        else UpdateHeight(length);

        float angle = Helper.AngleBetweenVector2(transform.position, pinPos);
        transform.rotation = Quaternion.Euler(0f, 0f, angle - 90);
    }

    public void Hide() 
    {
        AnimateToCar();
    }

    public void AnimateToPin(float height) 
    {
        animatedHeight = height;
        // Any running attach tween is stopped first, so two tweens never drive UpdateHeight at the
        // same time.
        iTween.StopByName(gameObject, "RopeSizeAnimation");
        iTween.ValueTo(
                gameObject,
                iTween.Hash(
                    "name", "RopeSizeAnimation",
                    "from", spriteRenderer.size.y,
                    "to", height,
                    "time", 0.08f,
                    "easetype", iTween.EaseType.easeOutSine,
                    "onUpdate", "UpdateHeight",
                    "oncomplete", "OnPinAttached"
                )
            );
    }

    private void Update()
    {
        ropeShadow.transform.position = this.transform.position + Vector3.down * 0.09f;
    }

    public void OnPinAttached() 
    {
        pinToConnect.RopeConnected();
    }

    public void AnimateToCar() 
    {
        // Stopping the named tween first keeps an unfinished attach animation from growing the
        // rope again, or calling OnPinAttached, after it has been hidden.
        iTween.StopByName(gameObject, "RopeSizeAnimation");
        UpdateHeight(0f);
    }

    public void UpdateHeight(float height) 
    {
        spriteRenderer.size = new Vector2(spriteRenderer.size.x, height);
        ropeShadow.size = spriteRenderer.size;
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        spriteRenderer.sortingLayerName = sortingLayer;
        ropeShadow.sortingLayerName = sortingLayer;
    }
}
