using UnityEngine;

/// <summary>
/// Completes only on an exact match, so passing Target with an additive mission never completes it.
/// </summary>
public class ExactValueMission : BaseMission {
    public override bool CompletionCheck() {
        return CurrentValue == Target;
    }
}
