// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): holds no store keys and refuses every receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("Receipt cannot be validated: no store keys");
		}
	}

	// The obfuscated store keys the plug-in generates per app; none exist here.
	public class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public class AppleTangle { public static byte[] Data() { return new byte[0]; } }
	public class UnityChannelTangle { public static byte[] Data() { return new byte[0]; } }
}
