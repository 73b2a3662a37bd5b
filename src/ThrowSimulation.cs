using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour {

    public float firingAngle = 45.0f;
    public float gravity = 9.8f;
    public float force = 10f;

    public Transform Target;
    public Transform Projectile;

    private Transform myTransform;

    private Rigidbody _rigidBody;

    private Coroutine _throwRoutine;

    void Awake()
    {
        myTransform = transform;
    }
	
	void Update ()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (_throwRoutine != null)
            {
                StopCoroutine(_throwRoutine);
            }
            _throwRoutine = StartCoroutine(SimulateProjectile());
        }
    }

    IEnumerator SimulateProjectile()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        _rigidBody = Projectile.GetComponent<Rigidbody>();
        _rigidBody.isKinematic = true;
        _rigidBody.MovePosition(myTransform.position);
        yield return wait;

        // Short distance away from target.
        float target_Distance = Vector3.Distance(_rigidBody.position, Target.position);

        // Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        // Calculate flight time.
        float flightDuration = target_Distance / Vx;

        _rigidBody.MoveRotation(Quaternion.LookRotation(Target.position - _rigidBody.position));
        Vector3 direction = Projectile.forward;

        float elapse_time = 0;
        yield return wait;
        Matrix4x4 matrix = Projectile.localToWorldMatrix;
        while (elapse_time < flightDuration)
        {
            // Moves by hand along the arc in the projectile's local frame, with Y up and Z toward
            // the target.
            Vector3 delta = matrix.MultiplyVector(new Vector3(0, (Vy - (gravity * elapse_time)) * Time.deltaTime, Vx * Time.deltaTime));
            _rigidBody.MovePosition(_rigidBody.position + delta);
            _rigidBody.MoveRotation(_rigidBody.rotation * Quaternion.Euler(10, 10, 10));
            elapse_time += Time.deltaTime;
            // Physics takes over at 90% of the flight, so the object falls the last stretch under
            // the Rigidbody.
            if (elapse_time > flightDuration * 0.9f)
            {
                _rigidBody.isKinematic = false;
                yield break;
            }
            yield return wait;
        }
    }

    void Launch()
    {
        _rigidBody = Projectile.GetComponent<Rigidbody>();
        // calc launch position 
        Projectile.position = transform.position;

        // position of me and target
        Vector3 start = transform.position;
        Vector3 end = Target.position;

        // get distance
        float dist = Vector3.Distance(start, end);

        // Make projectile LOOK at the target. Z axis becomes the look direction
        Projectile.LookAt(end);

        // get firing angle
        float a = firingAngle;

        // calc velocity
        float v = Mathf.Sqrt((dist * gravity) / Mathf.Sin(Mathf.Deg2Rad * a * 2));

        // extract the X  Y componenent of the velocity
        float vy = v * Mathf.Sin(Mathf.Deg2Rad * a);
        float vz = v * Mathf.Cos(Mathf.Deg2Rad * a);

        // calc launch velocity in local space
        Vector3 localVelocity = new Vector3(0, vy, vz);

        // transform velocity into world space
        Vector3 worldVelocity = Projectile.TransformVector(localVelocity);

        // set it
        _rigidBody.velocity = worldVelocity;
    }
}
