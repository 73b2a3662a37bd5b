using UnityEngine;

/// <summary>
/// Juice press products; the colour tints the press.
/// </summary>
public interface JuiceJamProduct
{
    Color GetJuiceColor();
}
