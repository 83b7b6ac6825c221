using System;
using System.Text;
using QuareLor.CBIOS;

namespace App.Core
{
	internal sealed class CryptoboxHandle : BoxBase, IDisposable
	{
		private ICryptobox cryptobox;
		private Uri uri;

		internal CryptoboxHandle(BoxContext context, ICryptobox cryptobox)
			: base(context)
		{
			this.cryptobox = cryptobox;
		}

		public int DeveloperId => cryptobox.DeveloperID;

		public bool IsLocked => cryptobox.IsLocked;

		/// <summary>
		/// Label and serial number are raw ASCII bytes padded with NUL characters; the trailing
		/// padding is trimmed.
		/// </summary>
		public string Label => Encoding.ASCII.GetString(cryptobox.Label).TrimEnd('\0');

		public Priority ModelInfo => (Priority)cryptobox.ModelInfo;

		public int BoxName => cryptobox.BoxName;

		public string SerialNumber => Encoding.ASCII.GetString(cryptobox.SerialNumber).TrimEnd('\0');

		public Comparison BoxType => (Comparison)cryptobox.BoxType;

		/// <summary>
		/// The URI is fetched once on first use and then cached for the life of the handle.
		/// </summary>
		public Uri Uri
		{
			get
			{
				if (uri == null)
					uri = cryptobox.GetURI();

				return uri;
			}
		}

		internal ICryptobox Cryptobox => cryptobox;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing the box closes its session; BoxBase does not know the box.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				cryptobox.Dispose();

			base.Dispose(disposing);
		}
	}
}
