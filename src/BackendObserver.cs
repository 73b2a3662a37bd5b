/// <summary>
/// Told by BackendManager when the backend becomes reachable or unreachable.
/// </summary>
public interface BackendObserver
{
    void OnBackendAvailable();
    void OnBackendUnreachable();
}
