using GarnoNo;
using TMPro;
using UnityEngine;

/// <summary>
/// The number painted on a turn. It is dim until the car passes the turn's index point.
/// </summary>
public class PointIndexText : MonoBehaviour
{
    [SerializeField] private TextMeshPro text;

    private int index;

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            text.text = value.ToString();
        }
    }

    public void LightText()
    {
        text.color = text.color.ChangeAlpha(1f);
    }

    public void SetColor(Color color)
    {
        text.color = color;
    }

    public void Reset()
    {
        index = 0;
        text.text = string.Empty;
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        text.GetComponent<Renderer>().sortingLayerName = sortingLayer;
    }
}
