/*
 * Declares a statically linked native function that requests a store review dialog.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class StoreReviewBinding : MonoBehaviour
{
    [DllImport ("__Internal")]
    private static extern void RequestReviewDialogInXCode();
}
