/*
 * Names the kind of a download from the bytes at fixed offsets. It checks for PNG, JPEG, MP4 or
 * QuickTime, WebM or Matroska, and AVI in that order, and returns the first match's MIME string,
 * or application/octet-stream when none match. IsImage and IsVideo then sort that string by its
 * prefix.
 */
using System;
using System.Text;

namespace Co
{
	/// <summary>
	/// Names what a download holds from its leading bytes.
	/// </summary>
	public static class MediaType
	{
		public static string GetMimeType(byte[] pData)
		{
			if (Has(pData, 0, 0x89, 0x50, 0x4E, 0x47))
				return "image/png";
			if (Has(pData, 0, 0xFF, 0xD8, 0xFF))
				return "image/jpeg";
			// "ftyp" sits at offset 4. The four bytes at offset 8 decide between QuickTime and
			// MP4.
			if (Has(pData, 4, Encoding.ASCII.GetBytes("ftyp")))
				return Has(pData, 8, Encoding.ASCII.GetBytes("qt  ")) ? "video/quicktime" : "video/mp4";
			if (Has(pData, 0, 0x1A, 0x45, 0xDF, 0xA3))
				return Encoding.ASCII.GetString(pData, 0, Math.Min(pData.Length, 64)).Contains("webm") ? "video/webm" : "video/x-matroska";
			if (Has(pData, 0, Encoding.ASCII.GetBytes("RIFF")) && Has(pData, 8, Encoding.ASCII.GetBytes("AVI ")))
				return "video/x-msvideo";
			return "application/octet-stream";
		}

		public static bool IsImage(string pMime)
		{
			return pMime.StartsWith("image/");
		}

		public static bool IsVideo(string pMime)
		{
			return pMime.StartsWith("video/");
		}

		private static bool Has(byte[] pData, int pOffset, params byte[] pSignature)
		{
			// A shorter array simply fails to match instead of throwing, so empty or tiny data
			// ends as application/octet-stream; a 3-byte array can never match the 4-byte PNG
			// check.
			return pData.Length >= pOffset + pSignature.Length && pData.AsSpan(pOffset, pSignature.Length).SequenceEqual(pSignature);
		}
	}
}
