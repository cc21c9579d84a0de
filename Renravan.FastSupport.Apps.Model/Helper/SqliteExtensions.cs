/*
 * Turns values that SQLite cannot store as-is into text columns and back, and clears whole tables.
 * Dates use the round-trip "o" format; LocalizedText, Role arrays and string arrays are stored as
 * JSON. Each pair uses the empty string for "no value", and the reader accepts what the writer
 * produces.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Renravan.FastSupport.Apps.Model.Backend;
using Newtonsoft.Json;
using System.Globalization;

namespace Renravan.FastSupport.Apps.Model.Helper
{
    public static class SqliteExtensions
    {
        public static string GetStringRepresentation(this DateTimeOffset dateTimeOffset)
        {
            // DateTimeOffset.MinValue counts as unset.
            if ( !dateTimeOffset.Equals( DateTimeOffset.MinValue ) )
            {
                return dateTimeOffset.ToString( "o", CultureInfo.InvariantCulture );
            }
            return string.Empty;
        }

        public static DateTimeOffset GetDateTimeOffset(this string dateTimeOffsetStringRepresentation)
        {
            DateTimeOffset result;
            // The parse result is ignored. On failure, including the empty string written for
            // MinValue or a null input, result keeps its default, which equals MinValue, so an
            // unset date round-trips. The pattern is exactly what "o" writes.
            DateTimeOffset.TryParseExact(
                dateTimeOffsetStringRepresentation,
                @"yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffffzzz",
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out result );
            return result;
        }

        public static string GetStringRepresentation(this LocalizedText localizedText)
        {
            if ( localizedText != null )
            {
                return JsonConvert.SerializeObject( localizedText );
            }
            return string.Empty;
        }

        public static LocalizedText GetLocalizedText(this string localizedTextStringRepresentation)
        {
            if ( !string.IsNullOrEmpty( localizedTextStringRepresentation ) )
            {
                return JsonConvert.DeserializeObject<LocalizedText>( localizedTextStringRepresentation );
            }
            return null;
        }

		/// <summary>
		/// A null array and an empty array both become an empty string, which GetRoles returns as
		/// null. An empty array therefore reads back as null.
		/// </summary>
		public static string GetStringRepresentation( this Role[] roles )
		{
			if ( roles != null && roles.Any() )
			{
				return JsonConvert.SerializeObject( roles );
			}
			return string.Empty;
		}

		public static Role[] GetRoles( this string rolesStringRepresentation )
		{
			if ( !string.IsNullOrEmpty( rolesStringRepresentation ) )
			{
				return JsonConvert.DeserializeObject<Role[]>( rolesStringRepresentation );
			}
			return null;
		}


		/// <summary>
		/// Unlike roles, an empty array is written as "[]" and only null becomes empty. GetStrings
		/// turns empty back into an empty array, never null.
		/// </summary>
		public static string GetStringRepresentation( this string[] strings )
		{
			if ( strings != null )
			{
				return JsonConvert.SerializeObject( strings );
			}
			return string.Empty;
		}

		public static string[] GetStrings( this string stringsStringRepresentation )
		{
			if ( !string.IsNullOrEmpty( stringsStringRepresentation ) )
			{
				return JsonConvert.DeserializeObject<string[]>( stringsStringRepresentation );
			}
			return new string[0];
		}

		/// <summary>
		/// Uses T's class name as the table name and returns the count of affected rows.
		/// </summary>
		public static Task<int> DeleteAllAsync<T>(this SQLiteAsyncConnection db)
		{
			return db.ExecuteAsync( "DELETE FROM " + typeof( T ).Name );
		}
	}
}
