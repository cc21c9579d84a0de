/*
 * Holds the production values for IConfigurationSettings. Apart from the REST base URL and
 * Environment reporting Prod, every member matches IntegrationConfigurationSettings, including the
 * derived authority and redirect strings.
 */
using static Renravan.FastSupport.Apps.Model.Registration;
using System;

namespace Renravan.FastSupport.Apps.Common.Configuration
{
    public class ProductionConfigurationSettings : IConfigurationSettings
    {
		public string RestServiceBaseUrl { get; } = @"https://backend.example/intelliAdvice/api/";
		public string DefaultProfile { get; } = "DEFAULT";
		public string Tenant { get; } = "tapiousers.onmicrosoft.com";
		public string ClientId { get; } = "YOUR_CLIENT_ID";
		public string PolicySignUpSignIn { get; } = "B2C_1A_Tapio_Signin";
		public string AuthorityBase => $"https://login.mytapio.one/tfp/{Tenant}/";
		/// <summary>
		/// Computed on each read from AuthorityBase, which embeds Tenant followed by a slash, so
		/// the policy name lands as the last path segment.
		/// </summary>
		public string AuthoritySignUpSignIn => AuthorityBase + PolicySignUpSignIn;
		public string AndroidRedirectUri => $"msal{ClientId}://auth";
		public string IOSRedirectUri => $"msal{ClientId}://auth";
		public string AttachmentDirectoryName { get; } = "Attachments";
        public string CustomerDocumentsDirectoryName { get; set; } = "CustomerDocuments";
        public string GcmSenderId { get; set; } = $"YOUR_GCM_SENDER_ID";

        public RegistrationEnvironment Environment => RegistrationEnvironment.Prod;

		//*********** Universal Pass Password Reset
		public string AuthorityResetPw => AuthorityBase + PolicyResetPw;
		/// <summary>
		/// AuthorityResetPw above appends this to AuthorityBase in the same way as the sign-in
		/// policy.
		/// </summary>
		public string PolicyResetPw => "B2C_1A_Tapio_ResetPW";

		//*********** Global Discovery Service
		public string GlobalDiscoBasePath { get; } = "https://globaldisco.tapio.one";
		public string ClientSecret { get; } = "YOUR_CLIENT_SECRET";
		public string AccessTokenUrl { get; } = "https://login.windows.net/tapiousers.onmicrosoft.com";
		public string TargetResource { get; } = "https://tapiousers.onmicrosoft.com/GlobalDiscoveryService";
        /// <summary>
        /// As in the other settings classes, a one-element array holding an empty string.
        /// </summary>
        public string[] Scopes { get; } = new string[] { "" };
	}
}
