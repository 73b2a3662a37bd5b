/*
 * Percentage text indicator capped at 100, where each counted item adds the farm love controller's
 * heart value and the target never exceeds farm happiness.
 */
using UnityEngine;

public class LoveIndicator : TextIndicator
{
    private Transform _collectPoint;

    public Transform collectPoint
    {
        get { return _collectPoint; }
    }

    protected override void Awake()
    {
        base.Awake();
        _collectPoint = transform.Find("CollectPoint");
    }

    protected override int GetInitialValue()
    {
        // Strips the percent sign that SetValue writes before parsing.
        return int.Parse(_text.text.Replace("%", string.Empty));
    }

    public void SetAmount(int amount)
    {
        Reset();
        SetValue(amount);
    }

    protected override int GetMaxValue()
    {
        return 100;
    }

    protected override void SetValue(int value)
    {
        _text.text = $"{value}%";
    }

    protected override int CalculateTargetValue(int currentValue, int currentTarget, ProductCount pc)
    {
        float target;
        if (currentTarget != 0 && currentTarget != currentValue)
        {
            target = currentTarget + GameController.farmLoveController.GetHeartValue() * pc.count;
        }
        else
        {
            target = currentValue + GameController.farmLoveController.GetHeartValue() * pc.count;
        }

        // Rounds up, then caps at farmHappiness. Example: shown 40, heart value 2.5 and count 3
        // give 47.5, which rounds to 48 unless happiness is lower.
        return Mathf.Min(Mathf.CeilToInt(target), GameController.farmLoveController.farmHappiness);
    }
}
