/*
 * Samples a cubic Bezier curve with control points A to D into a list the caller supplies. Each
 * point is found with De Casteljau's repeated linear interpolation.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BezierCurve
{
    public static void GetBezierCurve(Vector3 A, Vector3 B, Vector3 C, Vector3 D, List<Vector3> allRopeSections)
    {
        // With a step of 0.1 the loop yields about ten or eleven samples, depending on float
        // rounding as t approaches 1.
        float stepY = 0.1f;
        allRopeSections.Clear();
        float step = 0;
        while (step <= 1)
        {
            Vector3 ropePos = DeCasteljausAlgorithm(A, B, C, D, step);
            allRopeSections.Add(ropePos);
            step += stepY;
        }
        // Appending D makes the list end exactly on the end point, even if accumulated rounding
        // stops the loop before t reaches 1.
        allRopeSections.Add(D);
    }

    static Vector3 DeCasteljausAlgorithm(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
    {
        //first level
        float negT = 1 - t;
        Vector3 Q = negT * A + t * B;
        Vector3 R = negT * B + t * C;
        Vector3 S = negT * C + t * D;
        //second level
        Vector3 P = negT * Q + t * R;
        Vector3 U = negT * R + t * S;
        // final level point
        Vector3 finalPoint = negT * P + t * U;
        return finalPoint;

    }
}
