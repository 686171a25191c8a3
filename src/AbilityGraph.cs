using UnityEngine;

/// <summary>
/// Radar graph of a car's abilities: one point per ability on its own axis, the first axis
/// pointing up and the others following clockwise at equal angles. A point's distance from the
/// centre is its value over maxAbilityValue times graphRadius; values are clamped to
/// [0, maxAbilityValue].
/// </summary>
public class AbilityGraph : MonoBehaviour
{
    [SerializeField]
    protected RectTransform[] abilityPoints;
    [SerializeField]
    protected float maxAbilityValue = 6f;
    [SerializeField]
    protected float graphRadius = 100f;

    public void SetAbilityValues(int _idx, float _value)
    {
        float ratio = Mathf.Clamp(_value, 0f, maxAbilityValue) / maxAbilityValue;
        float angle = (90f - 360f * _idx / abilityPoints.Length) * Mathf.Deg2Rad;

        abilityPoints[_idx].anchoredPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (graphRadius * ratio);
    }
}
