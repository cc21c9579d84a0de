/*
 * A user's email and roles. The roles persist as JSON text in RolesStringRepresentation.
 */
using Renravan.FastSupport.Apps.Model.Helper;
using Newtonsoft.Json;


namespace Renravan.FastSupport.Apps.Model
{
	public class Contact : ModelBase
	{
		[JsonProperty("email")]
		public string Email
		{
			get; set;
		}
		[JsonProperty("roles")]
		public Role[] Roles
		{
			// Parsed anew on each read. An empty array is stored as an empty string and reads back
			// as null.
			get
			{
				return RolesStringRepresentation.GetRoles();
			}
			set
			{
				RolesStringRepresentation = value.GetStringRepresentation();
			}
		}
		public string RolesStringRepresentation
		{
			get; set;
		}

	}
}
