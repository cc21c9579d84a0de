/*
 * Holds the integration values. The authority and redirect strings are computed from Tenant,
 * ClientId and the policy names each time they are read. Apart from the base URL, every value
 * matches ProductionConfigurationSettings, and only the reported environment differs besides that.
 */
using System;
using static Renravan.FastSupport.Apps.Model.Registration;

namespace Renravan.FastSupport.Apps.Common.Configuration
{
    public class IntegrationConfigurationSettings : IConfigurationSettings
    {
		public string RestServiceBaseUrl { get; } = @"https://backend-int.example/intelliadvice/api/";
		public string DefaultProfile { get; } = "DEFAULT";
		public string Tenant { get; } = "tapiousers.onmicrosoft.com";
		public string ClientId { get; } = "YOUR_CLIENT_ID";
		public string PolicySignUpSignIn { get; } = "B2C_1A_Tapio_Signin";
		/// <summary>
		/// A one-element array holding an empty string, not an empty array.
		/// </summary>
		public string[] Scopes { get; } = new string[] { "" };
		/// <summary>
		/// The result ends with the tenant followed by a slash, so appending a policy name, as both
		/// authority properties do, puts that policy in the last path segment.
		/// </summary>
		public string AuthorityBase => $"https://login.mytapio.one/tfp/{Tenant}/";
		public string AuthoritySignUpSignIn => AuthorityBase + PolicySignUpSignIn;
		/// <summary>
		/// Both platforms get the same value: the client id with msal in front and ://auth after
		/// it.
		/// </summary>
		public string AndroidRedirectUri => $"msal{ClientId}://auth";
		public string IOSRedirectUri => $"msal{ClientId}://auth";
		public string AttachmentDirectoryName { get; } = "Attachments";
        public string CustomerDocumentsDirectoryName { get; set; } = "CustomerDocuments";
        public string GcmSenderId { get; set; } = $"YOUR_GCM_SENDER_ID";

        /// <summary>
        /// Reports Dev, the same as Demo.
        /// </summary>
        public RegistrationEnvironment Environment => RegistrationEnvironment.Dev;

		//*********** Universal Pass Password Reset
		public string AuthorityResetPw => AuthorityBase + PolicyResetPw;
		/// <summary>
		/// AuthorityResetPw reads this and appends it to AuthorityBase, the same way the sign-in
		/// policy is joined.
		/// </summary>
		public string PolicyResetPw => "B2C_1A_Tapio_ResetPW";

		//*********** Global Discovery Service
		public string GlobalDiscoBasePath { get; } = "https://globaldisco.tapio.one";
		public string ClientSecret { get; } = "YOUR_CLIENT_SECRET";
		public string AccessTokenUrl { get; } = "https://login.windows.net/tapiousers.onmicrosoft.com";
		public string TargetResource { get; } = "https://tapiousers.onmicrosoft.com/GlobalDiscoveryService";
	}
}
