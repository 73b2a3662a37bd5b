/*
 * A field that is taken out of the global building list after game start, consumes clicks without
 * acting, cannot be moved, and returns to unplowed after each harvest.
 */
using UnityEngine.EventSystems;

/// <summary>
/// Building that represents a single field repository for Wheat cycle.
/// </summary>
public class CityField : Field
{
    protected override void OnGameInitialized()
    {
        base.OnGameInitialized();

        GameController.buildings.Remove(this);
    }

    public override void OnProductCollected(Recipe recipe)
    {
        base.OnProductCollected(recipe);

        ApplyFieldState(FieldState.UNPLOWED);
    }

    public override bool OnClick(PointerEventData eventData)
    {
        return true;
    }

    public override bool IsMovable()
    {
        return false;
    }

    protected override void OnResetState() { }
}
