using UnityEngine;

/// <summary>
/// A turn's index point trigger (tagged IndexPoint). A sort changer also switches the car between
/// the Car and OverCar layers.
/// </summary>
public class PointCollider : MonoBehaviour
{
    [SerializeField] private PointIndexText pointIndex;
    [SerializeField] private bool isSortChanger;

    public PointIndexText PointIndex
    {
        get { return pointIndex; }
    }

    public bool IsSortChanger
    {
        get { return isSortChanger; }
    }
}
