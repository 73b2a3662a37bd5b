/*
 * Models a global event that grants a bonus value to one game feature. The event's action picks
 * the feature type, and the backend supplies the bonus kind and value. Two bonuses match when both
 * feature and bonus kind agree, whatever their values. The description is a localized template
 * keyed by feature and bonus kind and filled with the value as a whole percentage.
 */
using System;
using SmartLocalization;

public class GlobalBonus : GlobalEventBase {

    private Type _bonusFeature;
    private Type _bonusType;
    private float _bonusValue;

     public GlobalBonus(GlobalEventInfo ev) : base("GlobalBonus", ev) {
        _bonusValue = ev.bonus;
        _bonusType = Type.GetType(ev.bonusType);
        // Truck, train, tractor and quest actions map to their feature types; any other action
        // falls back to the delivery truck.
        switch(action) {
            case GameEvent.Type.TRUCK_ORDER_COMPLETED:
                _bonusFeature = typeof(DeliveryTruck);
                break;
            case GameEvent.Type.TRAIN_CARGO_COMPLETED:
                _bonusFeature  = typeof(Train);
                break;
            case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
                _bonusFeature  = typeof(Tractor);
                break;
            case GameEvent.Type.QUEST_FINISHED:
                _bonusFeature  = typeof(Quest);
                break;
            default:
                _bonusFeature = typeof(DeliveryTruck);
                break;
        }
    }

    public GlobalBonus(StateReader reader) : base(reader) {

    }

    public override bool Matches (TimedEvent other) {
        return (other is GlobalBonus) && (other as GlobalBonus).bonusFeature.Equals(bonusFeature) && (other as GlobalBonus).bonusType.Equals(bonusType);
    }

    public override void ReadState (StateReader reader) {
        base.ReadState(reader);
        _bonusFeature = Type.GetType(reader.Read<string>());
        _bonusType = Type.GetType(reader.Read<string>());
        // The value is saved as a double and narrowed back to float when read.
        _bonusValue = (float)reader.Read<double>();
    }

    public override void WriteState (ES2Writer writer) {
        base.WriteState(writer);
        writer.Write<string>(_bonusFeature.Name);
        writer.Write<string>(_bonusType.Name);
        writer.Write<double>(_bonusValue);
    }

    public override string GetTitle() {
        return LanguageManager.Instance.GetTextValue("GlobalEvent.Bonus");
    }

    public override string GetDescription() {
        string template = LanguageManager.Instance.GetTextValue(string.Format("GlobalEvent.Bonus.{0}.{1}", _bonusFeature.Name, _bonusType.Name));
        // A value of 0.5 becomes (int)(0.5 * 100) = 50; fractions of a percent are truncated.
        return string.Format(template, (int) (_bonusValue * 100f));
    }

    public float bonusValue {
        get { return _bonusValue; }
    }

    public Type bonusType {
        get { return _bonusType; }
    }

    public Type bonusFeature {
        get { return _bonusFeature; }
    }

}
