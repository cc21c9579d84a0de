/*
 * Declares the settings each environment class provides: backend base URL, sign-in authority and
 * policy names, discovery service values, scopes, redirect URIs, local directory names and a
 * registration environment.
 */
using System;
using static Renravan.FastSupport.Apps.Model.Registration;

namespace Renravan.FastSupport.Apps.Common.Configuration
{
	public interface IConfigurationSettings
    {
		string RestServiceBaseUrl { get; }
		string DefaultProfile { get; }
		string Tenant { get; }
		string ClientId { get; }
		string PolicySignUpSignIn { get; }
		string PolicyResetPw { get; }
		string AuthorityBase { get; }
		string AuthoritySignUpSignIn { get; }
		string AuthorityResetPw { get; }
		string GlobalDiscoBasePath { get; }
		string ClientSecret { get; }
		string AccessTokenUrl { get; }
		string TargetResource { get; }
		string[] Scopes { get; }
		string AndroidRedirectUri { get; }
		string IOSRedirectUri { get; }
		string AttachmentDirectoryName { get; }
        /// <summary>
        /// This and GcmSenderId are the only members callers may assign.
        /// </summary>
        string CustomerDocumentsDirectoryName { get; set; }
        string GcmSenderId { get; set; }
		RegistrationEnvironment Environment { get; }
	}
}
