using System;
using System.Linq;
using System.Globalization;

namespace Ixnovel.Licensing
{
	public static class License
	{
		public static string Generate (string product, string email, int licenseCount)
		{
			var dataToProcess = (product.Trim (' ').ToLower (CultureInfo.InvariantCulture) +
				email.Trim (' ').ToLower (CultureInfo.InvariantCulture) +
				licenseCount.ToString ("000")).ToCharArray ();

			string licenseKey =
				dataToProcess.Select (c => (int)c + 17).Select (i => i.ToString ("000")).Aggregate (string.Empty, String.Concat);


			return licenseKey;
		}
	}
}
