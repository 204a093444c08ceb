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

    void Start()
    {
        valueText.text = RGUserDataManager.Instance.Currency.ToString();
    }

    /// <summary>
    /// Saves and shows the new total, not a change.
    /// </summary>
    public void SetValuePermanent(int total)
    {
        RGUserDataManager.Instance.Currency = total;
        valueText.text = total.ToString();

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }
    }

    /// <summary>
    /// Sends ruby pieces from the given transform to the panel; each adds its value on arrival, so
    /// the balance reaches the full amount when the last one lands.
    /// </summary>
    public void AddValueWithAnimation(Transform from, int amount, bool twoStep)
    {
        if (amount <= 0)
        {
            return;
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
        SetValuePermanent(RGUserDataManager.Instance.Currency + (int)value);
    }
}
