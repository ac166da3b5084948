// Stands in for UnityEngine.Networking.UnityWebRequest: URL escaping, and the one setting that decides where
// web requests (WWW) go: Redirect, a base address on this machine ("http://127.0.0.1:PORT") that a test sets.
// Requests go there, never to the address written in the code; while it is null (as the host leaves it) no request
// leaves the machine.
using System;
using System.Net;

namespace UnityEngine.Networking
{
	public partial class UnityWebRequest
	{
		public static string Redirect { get; set; }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		// The address a request for url is sent to (path and query kept, server replaced), or null when none.
		internal static Uri Redirected(string url)
		{
			if (string.IsNullOrEmpty(Redirect) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
				return null;
			return new Uri(new Uri(Redirect), uri.PathAndQuery);
		}
	}
}
