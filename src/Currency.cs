using GarnoNo;
using GarnoNo.RubyFlow;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The rubies panel: shows the saved balance and lets ruby pieces fly into it.
/// </summary>
public class Currency : RGMonoBehaviour
{
    /// <summary>
    /// An amount is split over at most this many flying pieces.
    /// </summary>
    private const int MaxRubyPieces = 10;

    [SerializeField] private TextMeshProUGUI valueText;
    [SerializeField] private Transform rubyIcon;
    /// <summary>
    /// The canvas-space parent the flying pieces move in.
    /// </summary>
    [SerializeField] private Transform rubyParent;

    public UnityAction OnCurrencyUpdate;

    /// <summary>
    /// The number on the panel, which trails the saved balance while pieces are flying.
    /// </summary>
    private int shownValue;

    void Start()
    {
        shownValue = RGUserDataManager.Instance.Currency;
        valueText.text = shownValue.ToString();
    }

    /// <summary>
    /// Saves and shows the new total, not a change.
    /// </summary>
    public void SetValuePermanent(int total)
    {
        RGUserDataManager.Instance.Currency = total;
        shownValue = total;
        valueText.text = total.ToString();

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }
    }

    /// <summary>
    /// Saves the new total at once, then sends ruby pieces from the given transform to the panel;
    /// each brings the shown number up by its value on arrival.
    /// </summary>
    public void AddValueWithAnimation(Transform from, int amount, bool twoStep)
    {
        RGUserDataManager.Instance.Currency += amount;

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }

        var startPosition = rubyParent.InverseTransformPoint(from.position);
        var target = rubyParent.InverseTransformPoint(rubyIcon.position).xy();

        // 25 over 10 pieces gives five pieces of 3 and five of 2.
        var pieceCount = Mathf.Min(amount, MaxRubyPieces);
        for (int i = 0; i < pieceCount; i++)
        {
            var ruby = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<Ruby>();
            ruby.transform.SetParent(rubyParent, false);
            ruby.transform.localPosition = startPosition;
            ruby.MoveTarget = target;
            ruby.RubyValue = (ulong)(amount / pieceCount + (i < amount % pieceCount ? 1 : 0));
            ruby.OnRubyReach = OnRubyArrived;
            // Each piece spreads or swerves its own way, so they do not fly as one.
            var direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            ruby.TwoStepMovementSettings.SpreadDirection = direction;
            ruby.DistortedMovementSettings.DistortionDirection = direction;

            if (twoStep)
            {
                ruby.TwoStepMovement();
            }
            else
            {
                ruby.DistortedMovement();
            }
        }
    }

    private void OnRubyArrived(ulong value)
    {
        shownValue = Mathf.Min(shownValue + (int)value, RGUserDataManager.Instance.Currency);
        valueText.text = shownValue.ToString();
    }
}
