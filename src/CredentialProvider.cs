/*
 * Obtains OAuth2 access tokens for REST calls by signing RS256 JWTs with an RSA key taken from a
 * certificate asset, then stamps requests with the result. RefreshAccessToken either sends a
 * CredentialsRequest, whose PrepareInBackground builds the assertion, or, when Utils.NO_GOOGLE_API
 * is set, signs a local token directly. Both paths end in OnTokenReceived, which stores the token
 * and the local time it arrived. IsValid, GetAccessToken and Authorize all read that shared state,
 * so a refresh must finish before Authorize is called. The classes after it are plain JSON shapes
 * for the header, the claims and the token response.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using UnityEngine;

/* helper class for HTTP communication with the REST API. obtains and refreshes the
* access token by signing JWTs with the service account certificate, which is loaded
* from the "ApiCertificate" (or "ApiCertificate-dev") asset. */
public class CredentialProvider {
	public const string ACCESS_TOKEN_URL = "https://www.googleapis.com/oauth2/v4/token";
	public const string GRANT_TYPE = "urn:ietf:params:oauth:grant-type:jwt-bearer";

	private string[] _scopes;
	private string _projectName;
	private TokenResponse _token;
	/// <summary>
	/// Local seconds when the token arrived; expiry is counted from here, not from any issue time
	/// sent by the server.
	/// </summary>
	private long _tokenTimestamp;
	private X509Certificate2 _certificate;
	
	public CredentialProvider(string[] scopes) {
		_scopes = scopes;
		
		_projectName = Backend.backendAppId;
		
		var filename = Utils.DEBUG_MODE ? "ApiCertificate-dev" : "ApiCertificate";
		var data = ObjectPool.GetObject<TextAsset>(filename).bytes;
		// Parsed with an empty password; both JWT builders take their RSA private key from this
		// certificate.
		_certificate = new X509Certificate2(data,string.Empty);
	}

	public PendingRestRequest RefreshAccessToken(RestClient client) {
		if (Utils.NO_GOOGLE_API) {
			TokenResponse response = new TokenResponse();
			response.token_type = "Bearer";
			response.expires_in = 3600;
			// Stores a self-signed JWT as a Bearer token with a 3600 s lifetime, and the client is
			// never called.
			response.access_token = GenerateJWTSignatureSTS();
			OnTokenReceived(response);
			return new PendingRestRequest();
		}
		
		// The response body is decoded as UTF-8 JSON into a TokenResponse before OnTokenReceived
		// stores it.
		return client.Execute(new CredentialsRequest(this), OnTokenReceived, 
			(byte[] data) => Utils.FromJson<TokenResponse>(Encoding.UTF8.GetString(data)));
	}

	private void OnTokenReceived(TokenResponse response) {
		_token = response;
		_tokenTimestamp = (long)Utils.LocalTimeSeconds();
	}
	
	public void Authorize(RestClient.RestRequest request) {
		if (request.requestHeaders == null)
			request.requestHeaders = new Dictionary<string, string>();
		
		// Throws if no token has been received yet; otherwise the header reads, for example,
		// "Bearer abc123".
		request.requestHeaders["Authorization"] = string.Join(" ", new string[] {
			_token.token_type,
			_token.access_token });
	}

	public bool IsValid()
	{
		// Example: a token received at local time 1000 with expires_in 3600 counts as valid while
		// the clock is below 4600.
		return _token != null && Utils.LocalTimeSeconds() < _tokenTimestamp + _token.expires_in;
	}
	
	public string GetAccessToken()
	{
		if (IsValid())
		{
			return _token.access_token;
		}
		return null;
	}

	/* builds a JWT signed with RS256:
	 * base64url(header) + '.' + base64url(claim) + '.' + base64url(signature)
	 */
	private string GenerateJWTSignature() {
		string plainTextHeader = Utils.ToJson(new JWTHeader());
		string headerJSONForURL = URLSafeBase64(Encoding.UTF8.GetBytes(plainTextHeader));
			
		JWTClaim claim = new JWTClaim();
		claim.iss = _projectName+"@appspot.gserviceaccount.com";
		claim.scope = String.Join(" ", _scopes);
		claim.iat = (long)Utils.LocalTimeSeconds();
		claim.exp = claim.iat + 3600L; // should not be longer than 1 hr (3600s)
		
		string plainTextPayload = Utils.ToJson(claim);
		
		string payloadJSONForURL = URLSafeBase64(Encoding.UTF8.GetBytes(plainTextPayload));
		
		// The signature covers the encoded text header.payload, not the raw JSON; SHA-256 with
		// PKCS#1 v1.5 padding is what the RS256 alg in JWTHeader declares.
		byte[] signdata = Encoding.UTF8.GetBytes(
				String.Format("{0}.{1}", headerJSONForURL, payloadJSONForURL));
		
		string signature;
		RSA rsa = _certificate.GetRSAPrivateKey();
		byte[] sign = rsa.SignData(signdata, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		signature = URLSafeBase64(sign);
			
		return String.Format("{0}.{1}.{2}", headerJSONForURL, payloadJSONForURL, signature);
	}
	
	private string GenerateJWTSignatureSTS() {
		string plainTextHeader = Utils.ToJson(new JWTHeader());
		string headerJSONForURL = URLSafeBase64(Encoding.UTF8.GetBytes(plainTextHeader));
			
		JWTClaimSTS claim = new JWTClaimSTS();
		claim.iss = _projectName+"@appspot.gserviceaccount.com";
		claim.sub = claim.iss;
		claim.email = claim.iss;
		// Same layout as GenerateJWTSignature, but with subject, email and audience claims instead
		// of scope, and int timestamps.
		claim.iat = (int)Utils.LocalTimeSeconds();
		claim.exp = claim.iat + 3600; // should not be longer than 1 hr (3600s)
		claim.aud = "https://" + _projectName+".appspot.com";
		
		string plainTextPayload = Utils.ToJson(claim);
		
		string payloadJSONForURL = URLSafeBase64(Encoding.UTF8.GetBytes(plainTextPayload));
		
		byte[] signdata = Encoding.UTF8.GetBytes(
				String.Format("{0}.{1}", headerJSONForURL, payloadJSONForURL));
		
		string signature;
		RSA rsa = _certificate.GetRSAPrivateKey();
		byte[] sign = rsa.SignData(signdata, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		signature = URLSafeBase64(sign);
			
		return String.Format("{0}.{1}.{2}", headerJSONForURL, payloadJSONForURL, signature);
	}
	
	/* helper method to encode bytes as URL-safe base64 without padding. */
	private string URLSafeBase64(byte[] bytes) {
		// Example: the bytes FB FF encode to "+/8=", lose the padding to give "+/8", and become
		// "-_8".
		string base64 = Convert.ToBase64String(bytes).TrimEnd('=');
		string modBase64 = base64.Replace('+', '-');
		modBase64 = modBase64.Replace('/', '_');
		return modBase64;
	}
	
	/* requests an OAuth2 access token using a signed JWT assertion. */
	private class CredentialsRequest : RestClient.FormRequest {
		private CredentialProvider _provider;
		
		public CredentialsRequest(CredentialProvider provider)
				: base(CredentialProvider.ACCESS_TOKEN_URL, null) {
			_provider = provider;
		}
		
		public override void PrepareInBackground() {
			// Signing happens when the request is prepared, not when it is constructed, so iat and
			// exp count from send time.
			string signature = _provider.GenerateJWTSignature();
			_formData = new Dictionary<string, string> {
				{ "grant_type", CredentialProvider.GRANT_TYPE },
				{ "assertion", signature }
			};
		}
		
		/// <summary>
		/// Returns true unconditionally; this request authenticates through the assertion form
		/// field, not an Authorization header.
		/// </summary>
		public override bool IsAuthorized() {
			return true;
		}

		public override bool IncludeInPendingList() {
			return false;
		}
	}
}

//Classes defined for serialization/deserialization of API requests/responses

public class JWTClaim {
	public string iss;
	public string scope;
	public long exp;
	public long iat;
	/// <summary>
	/// The audience defaults to the same token endpoint as ACCESS_TOKEN_URL.
	/// </summary>
	public string aud = "https://www.googleapis.com/oauth2/v4/token";
}

public class JWTClaimSTS {
	public int iat;
	public int exp;
	public string iss;
	public string sub;
	public string aud;
	public string email;	
}

public class JWTHeader {
	public string alg = "RS256";
	public string typ = "JWT";
}

public class SystemCredentials {
	public string private_key_id;
	public string private_key;
	public string client_email;
}

public class TokenResponse {
	public string access_token;
	public string token_type;
	public int expires_in;
}
