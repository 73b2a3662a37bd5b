/*
 * Drives a wheeled ControlledVehicle through the WheelColliders listed per axle. Move sets steer
 * angle on steering axles, and torque, brake torque and particle emission on motor axles. It also
 * copies each collider's pose onto its visual wheel. IsGrounded needs every wheel down, and
 * Antiroll pushes an axle's two wheels according to their uneven suspension travel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class WheelVehicle : ControlledVehicle
{

    [Serializable]
    public class AxleInfo
    {
        public WheelCollider leftWheel;
        public WheelCollider rightWheel;
        public ParticleSystem leftParticle;
        public ParticleSystem rightParticle;
        public bool motor; // is this wheel attached to motor?
        public bool steering; // does this wheel apply steer angle?
    }
    public List<AxleInfo> axleInfos; // the information about each individual axle

    protected override bool IsGrounded()
    {
        // True only when every wheel of every axle touches the ground; an empty axle list also
        // gives true.
        return axleInfos.TrueForAll((axle) => axle.leftWheel.isGrounded && axle.rightWheel.isGrounded);
    }

    protected override void Move(float torque, float brakeTorque, float turnAngle)
    {   
        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = turnAngle;
                axleInfo.rightWheel.steerAngle = turnAngle;
            }
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = torque;
                axleInfo.rightWheel.motorTorque = torque;

                // Emission follows squared speed, not braking: a squared speed of 4 gives a rate
                // of 40.
                float brakeFactor = _currentVelocitySqrMagnitude * 10;

                axleInfo.leftWheel.brakeTorque = brakeTorque;
                Utils.SetEmissionRate(axleInfo.leftParticle, brakeFactor);
                
                axleInfo.rightWheel.brakeTorque = brakeTorque;
                Utils.SetEmissionRate(axleInfo.rightParticle, brakeFactor);
            }

            // Runs for every axle, so visual wheels follow the colliders even on axles without
            // steering or motor.
            StickWheelToAxle(axleInfo.leftWheel);
            StickWheelToAxle(axleInfo.rightWheel);
        }
    }

    public void StickWheelToAxle(WheelCollider collider) {
        // The visual wheel must be the collider's first child; it takes the collider's world
        // position and rotation.
        Transform visualWheel = collider.transform.GetChild(0);
        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

    private void Antiroll(AxleInfo axle) {
        float travelL = 1.0f;
        float travelR = 1.0f;

        WheelHit hit;
        bool wheelLOnGround = axle.leftWheel.GetGroundHit(out hit);
        Vector3 localWheelPos;
        if (wheelLOnGround) {
            localWheelPos = axle.leftWheel.transform.InverseTransformPoint(hit.point);
            // Travel is 0 at full compression and 1 at full extension; it stays 1 when the wheel
            // is off the ground.
            travelL = (-localWheelPos.y - axle.leftWheel.radius) / axle.leftWheel.suspensionDistance;
        }

        bool wheelROnGround = axle.rightWheel.GetGroundHit (out hit);
        Vector3 localWheelPosR;
        if (wheelROnGround) {
            localWheelPosR = axle.rightWheel.transform.InverseTransformPoint(hit.point);
            travelR = (-localWheelPosR.y - axle.rightWheel.radius) / axle.rightWheel.suspensionDistance;
        }

        // Travel of 0.6 on the left and 0.4 on the right with a spring of 20000 gives 4000. That
        // force pushes down on the left wheel and up on the right, each only if grounded.
        float antiRollForce = (travelL - travelR) * axle.rightWheel.suspensionSpring.spring;

        if (wheelLOnGround) {
            _rigidbody.AddForceAtPosition(axle.leftWheel.transform.up * -antiRollForce, axle.leftWheel.transform.position);
        }
        if (wheelROnGround) {
            _rigidbody.AddForceAtPosition(axle.rightWheel.transform.up * antiRollForce, axle.rightWheel.transform.position);
        }
    }
}
