/*
 * A quest visitor that shows its motor model only while its engine runs. Awake hides the model,
 * and StartEngine and StopEngine switch it on or off after calling the base method.
 */
using UnityEngine;

public class HipsterVisitor : QuestVisitor
{

    [SerializeField]
    GameObject _motorModel;

    protected override void Awake()
    {
        base.Awake();
        _motorModel.SetActive(false);
    }

    public override void StartEngine()
    {
        base.StartEngine();
        _motorModel.SetActive(true);
    }

    public override void StopEngine()
    {
        base.StopEngine();
        _motorModel.SetActive(false);
    }
}
