/*
 * Supplies the demo values behind IConfigurationSettings: a REST base URL, directory names for
 * attachments and customer documents, and empty strings for the sign-in and redirect values.
 */
using System;
using static Renravan.FastSupport.Apps.Model.Registration;

namespace Renravan.FastSupport.Apps.Common.Configuration
{
	/// <summary>
	/// Demo settings: the sign-in values are empty strings, and the registration environment is
	/// Dev, the same as Integration.
	/// </summary>
	public class DemoModeConfigurationSettings : IConfigurationSettings
    {
		public string RestServiceBaseUrl { get; } = @"https://backend.example/fastsupport/api/";
		public string DefaultProfile { get; } = "";
		public string Tenant { get; } = "";
		public string ClientId { get; } = "";
		public string PolicySignUpSignIn { get; } = "";
		public string AuthorityBase { get; } = "";
		public string AuthoritySignUpSignIn { get; } = "";
		public string GlobalDiscoBasePath => throw new NotImplementedException();
		public string ClientSecret => throw new NotImplementedException();
		public string AccessTokenUrl => throw new NotImplementedException();
		public string TargetResource => throw new NotImplementedException();
		/// <summary>
		/// Holds one empty string rather than being an empty array, so callers see a Length of 1.
		/// </summary>
		public string[] Scopes { get; } = new string[] { "" };
		public string AndroidRedirectUri { get; } = "";
		public string IOSRedirectUri { get; } = "";
		public string PolicyResetPw => throw new NotImplementedException();
		public string AuthorityResetPw => throw new NotImplementedException();
		public string AttachmentDirectoryName { get; } = "Attachments";
        /// <summary>
        /// Settable, as the interface requires. ConfigurationManager builds a new instance on each
        /// environment change, so a value set here lasts only while this instance is current.
        /// </summary>
        public string CustomerDocumentsDirectoryName { get; set; } = "CustomerDocuments";
        public string GcmSenderId { get; set; } = $"";
        public RegistrationEnvironment Environment => RegistrationEnvironment.Dev;
	}
}
