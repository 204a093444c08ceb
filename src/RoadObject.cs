/*
 * Defines the base class for pooled road pieces. Init clears the transition markers, starts a
 * fresh ruby list and cross-fades the normal and perfect sprites by the fever dial; CleanUp puts a
 * piece back in its pooled state. The first car to touch the entry trigger turns on the walls and
 * raises OnCarEntered. Subclasses supply the type, base radius, ruby layout and high score line,
 * and the perfect band lies a GameSettings threshold either side of the base radius.
 */
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class RoadObject : PoolableObject
{
    public Pin Pin;
    [SerializeField] private Transform EndPoint;

    [SerializeField] private Transform PivotPoint;

    [SerializeField] private List<GameObject> Walls;

    [SerializeField] private List<SpriteRenderer> normalRoads;

    [SerializeField] private List<SpriteRenderer> perfectRoads;

    [SerializeField] private BoxCollider2D enterCollider;

    /// <summary>
    /// A public delegate field. RoadFactory adds its handler in SetupRoad and removes it after the
    /// first entry or when the road is recycled.
    /// </summary>
    public UnityAction<RoadObject, Car> OnCarEntered;
    private List<RubyItem> activeRubies;

    public abstract RoadTypes GetRoadType();

    public bool IsLevelChangerEnd { get; set; }
    public bool IsLevelChangerMid { get; set; }
    public bool IsLevelChangerBegin { get; set; }

    private void OnDrawGizmos()
    {
        // Editor only: draws the inner and outer perfect radii about the pivot, plus the end-point
        // distance around the perfect point.
        if (PivotPoint != null)
        {
            Gizmos.color = Color.blue.ChangeAlpha(0.5f);
            var radius = GetInnerPerfectRadius();

            Gizmos.DrawWireSphere(PivotPoint.position, radius);
            Gizmos.color = Color.red.ChangeAlpha(0.5f);
            var maxRadius = GetOuterPerfectRadius();

            Gizmos.DrawWireSphere(PivotPoint.position, maxRadius);
            Gizmos.color = Color.yellow.ChangeAlpha(0.5f);
            Gizmos.DrawWireSphere(GetPerfectPoint().position, GameManager.Instance.GameSettings.PerfectEndPointDistance);
        }
    }

    public override void CleanUp()
    {
        // Pooled roads come back with the entry trigger on, the walls off and the default layer,
        // since entry turns the trigger off and the walls on.
        enterCollider.enabled = true;
        foreach (var wall in Walls)
        {
            wall.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("Road");
        if (activeRubies != null)
        {
            foreach (var ruby in activeRubies)
            {
                // Rubies that have since moved to another parent are skipped; the list is cleared
                // either way.
                if (ruby.transform.parent == transform)
                {
                    ruby.Deactivate();
                }
            }

            activeRubies.Clear();
        }

        SetPosition(Vector3.zero);
        SetRotation(Quaternion.identity);
    }

    public virtual Transform GetEndPoint()
    {
        return EndPoint;
    }

    /// <summary>
    /// Defaults to the end point; RoadBackTurn supplies its own.
    /// </summary>
    public virtual Transform GetPerfectPoint()
    {
        return EndPoint;
    }

    public Transform GetPivotPoint()
    {
        return PivotPoint;
    }

    public virtual float GetBaseRadius()
    {
        return 0f;
    }

    /// <summary>
    /// Example: base radius 4.575 and a threshold of 0.3 give a band from 4.275 to 4.875. With the
    /// default base radius of 0, the inner value is negative.
    /// </summary>
    public float GetInnerPerfectRadius()
    {
        return GetBaseRadius() - GameManager.Instance.GameSettings.PerfectDistanceThreshold;
    }

    public float GetOuterPerfectRadius()
    {
        return GetBaseRadius() + GameManager.Instance.GameSettings.PerfectDistanceThreshold;
    }

    public virtual void SetPointIndex(int index, Color textColor)
    {
    }

    public override void Init()
    {
        IsLevelChangerEnd = false;
        IsLevelChangerBegin = false;
        IsLevelChangerMid = false;
        // SpawnRuby adds to this list, so Init must run before any rubies are placed.
        activeRubies = new List<RubyItem>();
        HandlePerfectRoad();
    }

    public virtual void HandlePerfectRoad()
    {
        // The two sprite sets cross-fade. Perfect sprites take the fever dial as alpha and normal
        // sprites take 1 minus it; a sprite at 0.01 or less is disabled. Example: a dial of 0.25
        // gives 0.25 and 0.75, and a dial of 0 hides the perfect set.
        foreach (var spriteRenderer in perfectRoads)
        {
            spriteRenderer.color = spriteRenderer.color.ChangeAlpha(GameManager.Instance.FeverDial);
            spriteRenderer.enabled = spriteRenderer.color.a > 0.01f;
        }
        foreach (var spriteRenderer in normalRoads)
        {
            spriteRenderer.color = spriteRenderer.color.ChangeAlpha(1 - GameManager.Instance.FeverDial);
            spriteRenderer.enabled = spriteRenderer.color.a > 0.01f;
        }
    }

    public abstract void ShowRubies(int count);

    public abstract void ShowHighScoreLine(HighScoreLine line);


    public virtual void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public virtual void SetRotation(Quaternion quaternion)
    {
        transform.rotation = quaternion;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Car"))
        {
            // Turning the trigger off makes the entry fire once per use; CleanUp turns it back on.
            enterCollider.enabled = false;
            foreach (var wall in Walls)
            {
                wall.SetActive(true);
            }

            if (OnCarEntered != null)
            {
                OnCarEntered.Invoke(this, other.GetComponent<Car>());
            }
        }
    }

    public void ActivatePin()
    {
        if (Pin == null)
        {
            return;
        }
        Pin.Enable();
    }

    public void DeactivatePin()
    {
        if (Pin == null)
        {
            return;
        }
        Pin.Disable();
    }


    public RubyItem SpawnRuby(Vector3 position)
    {
        var ruby = ObjectPooler.Instance.GetPooledObject<RubyItem>();
        ruby.transform.SetParent(transform);
        ruby.transform.localPosition = position;
        ruby.transform.rotation = Quaternion.identity;
        // The ruby copies the road's physics layer, so it collides on the same layer as the road
        // it sits on.
        ruby.gameObject.layer = gameObject.layer;
        activeRubies.Add(ruby);
        return ruby;
    }

    Vector3 RandomPointInBox(Vector2 center, Vector2 size)
    {
        return center + new Vector2((Random.value - 0.5f) * size.x, Random.value * size.y);
    }

    public virtual void OnCarExit()
    {
        SetLayer("DeactiveRoad");
    }

    public virtual void ChangeSortLayer(string sortingLayer)
    {
        foreach (var spriteRenderer in perfectRoads)
        {
            spriteRenderer.sortingLayerName = sortingLayer;
        }
        foreach (var spriteRenderer in normalRoads)
        {
            spriteRenderer.sortingLayerName = sortingLayer;
        }
        // Every child also takes the physics layer of the same name, so each sorting layer name
        // passed in must also exist as a physics layer.
        SetLayer(sortingLayer);
    }

    /// <summary>
    /// Sets the layer on the road and everything under it, since each collider (walls, index
    /// point) acts by its own object's layer.
    /// </summary>
    protected void SetLayer(string layerName)
    {
        // Passing true includes inactive children, so walls that are still off get the layer
        // before entry turns them on.
        foreach (var child in GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = LayerMask.NameToLayer(layerName);
        }
    }

    public string GetSortingLayerName()
    {
        return spriteRenderer.sortingLayerName;
    }
}
