/*
 * A clickable dropping: a click grants the configured experience, reports the dropping to the poo
 * controller and returns its object to the pool.
 */
using UnityEngine.EventSystems;

public class Poo : ClickableComponent {
    public override bool OnClick(PointerEventData eventData) {
        Collect();
        return true;
    }

    public bool Collect() {
        var reward = new Reward();
        reward.SetExperience(Params.GetGeneralGameParam<int>("POO_EXPERIENCE"));
        reward.Collect();
        // Runs before Dispose because CollectPoo reads this object's position.
        GameController.pooController.CollectPoo(this);
        ObjectPool.Dispose(gameObject);
        return true;
    }
}
