using TMPro;
using UnityEngine;
using GarnoNo;

public class ScoreText : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI meshPro;


    // Start is called before the first frame update
    void Start()
    {
        // Starts the distance label at zero before any score arrives.
        SetText("0.0 m");
    }


    public void SetText(string text)
    {
        meshPro.SetText(text);
    }
}
