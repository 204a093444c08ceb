/*
 * Mission whose value keeps the highest entry seen, never dropping lower.
 */
using UnityEngine;

public class MaxValueMission : BaseMission {
    public override void EnterValue(int value) {
        CurrentValue = Mathf.Max(CurrentValue, value);
    }
}
