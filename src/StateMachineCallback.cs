/// <summary>
/// Callback target of the RandomParameterSwitch animator behaviour.
/// </summary>
public interface StateMachineCallback
{
    void OnParemeterValueChanged(string parameterName);
    float GetDefaultValueFrequency(string parameterName);
}
