/*
 * Fetches remote configuration through Firebase and tells one waiting caller when the attempt has
 * finished. FetchDataAsync stores the callback and checks Firebase dependencies, then starts a
 * fetch. Its continuations hand their results back through the SynchronizationContext captured at
 * call time. FetchComplete activates fetched values and raises PARAMS_UPDATED on success. A
 * success, a failure or unavailable dependencies each end in OnInitializationComplete. GetParam
 * reads values only after a successful fetch; otherwise it returns false and leaves value at
 * default(T).
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;

public class RemoteConfigController : MonoBehaviour {
    private System.Action _initializationCallback = null;
    /// <summary>
    /// Starts as Pending, so GetParam returns false until a fetch has completed with Success.
    /// </summary>
    private Firebase.RemoteConfig.LastFetchStatus _lastFetchStatus = Firebase.RemoteConfig.LastFetchStatus.Pending;

    // ----------------------------------------- PUBLIC METHODS ---------------------------------------- //
    public void FetchDataAsync( System.Action callback ) {
        _initializationCallback = callback;
        
        // Captured on the calling thread so that FetchComplete and OnFirebaseUnavailable run
        // there, not on whatever thread the task continuations use.
        SynchronizationContext syncContext = SynchronizationContext.Current;

        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith( task => {
            var dependencyStatus = task.Result;
            if ( dependencyStatus == Firebase.DependencyStatus.Available ) {
                // A zero cache expiration asks for fresh values no matter how recently a fetch was
                // done.
                FirebaseRemoteConfig.FetchAsync( System.TimeSpan.Zero ).ContinueWith( fetchTask => {
                    syncContext.Post(s => FetchComplete( fetchTask ), null);
                } );
            } else {
                syncContext.Post( OnFirebaseUnavailable, dependencyStatus );
            }
        } );
    }

    // ----------------------------------------- PRIVATE METHODS --------------------------------------- //
    private void FetchComplete( System.Threading.Tasks.Task fetchTask ) {
        // The status is read from FirebaseRemoteConfig.Info, not from the task, and it is stored
        // for later GetParam calls.
        _lastFetchStatus = FirebaseRemoteConfig.Info.LastFetchStatus;
        if ( _lastFetchStatus == Firebase.RemoteConfig.LastFetchStatus.Success ) {
            FirebaseRemoteConfig.ActivateFetched();
            Events.Trigger( GameEvent.Type.PARAMS_UPDATED );
        }

        // Only Success and Failure finish initialization; any other status, such as Pending,
        // leaves the callback stored and uncalled.
        if ( _lastFetchStatus == Firebase.RemoteConfig.LastFetchStatus.Success
             || _lastFetchStatus == Firebase.RemoteConfig.LastFetchStatus.Failure )
            OnInitializationComplete();
    }

    private void OnFirebaseUnavailable( object state ) {
        Debug.LogErrorFormat( "Firebase not available! Status: {0}", state );
        OnInitializationComplete();
    }

    private void OnInitializationComplete() {
        // Clearing the field after the call means each stored callback runs at most once.
        if ( _initializationCallback != null ) {
            _initializationCallback();
            _initializationCallback = null;
        }
    }

    private bool FirebaseReady()
    {
        return _lastFetchStatus == Firebase.RemoteConfig.LastFetchStatus.Success;
    }

    // ------------------------------------------ GETTERS & SETTERS ----------------------------------- //
    public bool GetParam<T>( string paramName, out T value )
    {
        value = default(T);
        if ( !FirebaseReady() ) // If firebase not ready, return and avoid trying to get any param
            return false;

        ConfigValue cvalue = FirebaseRemoteConfig.GetValue(paramName);
        // An empty string counts as a missing parameter and returns false without trying
        // Utils.Cast.
        if ( Utils.IsEmpty( cvalue.StringValue ) == false ) {
            try {
                value = Utils.Cast<T>( cvalue.StringValue ); // Cast type from value
                return true;
            }
            catch ( System.Exception e ) {
                // A value that cannot be converted is logged, and GetParam returns false with
                // value still default(T).
                Debug.LogErrorFormat( "Unable to parse value {0} of parameter named {1}. Error: {2}",
                                      cvalue.StringValue, paramName, e.ToString() );
            }
        }
        return false;
    }
}
