// Stand-in for StuckPixel's Android share plug-in (StuckPixel.SPAndroidShare): the share sheet is a device screen,
// so a share is only recorded (SPAndroidShare.Shared); nothing is shown or sent.
using System.Collections.Generic;

namespace StuckPixel
{
	public static class SPAndroidShare
	{
		public class Share
		{
			public byte[] image;
			public string subject;
			public string text;
		}

		/// Every share the game asked for, in order.
		public static readonly List<Share> Shared = new List<Share>();

		public static void ShareByteArray(byte[] image, string subject, string text)
		{
			Shared.Add(new Share { image = image, subject = subject, text = text });
		}
	}
}
