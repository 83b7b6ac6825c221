using System;
using System.Text;
using QuareLor.CBIOS;

namespace App.Core
{
	internal sealed class BoxHandleWrapper : BoxBase
	{
		private IBoxHandle boxHandle;
		private Uri uri;

		internal BoxHandleWrapper(BoxContext context, IBoxHandle boxHandle)
			: base(context)
		{
			this.boxHandle = boxHandle;
		}

		public int BoxName => boxHandle.BoxName;

		public Comparison BoxType => (Comparison)boxHandle.BoxType;

		public int DeveloperId => boxHandle.DeveloperID;

		public bool IsLocked => boxHandle.IsLocked;

		/// <summary>
		/// ASCII bytes from the dongle are decoded and the trailing NUL padding is removed.
		/// </summary>
		public string Label => Encoding.ASCII.GetString(boxHandle.Label).TrimEnd('\0');

		public Priority ModelInfo => (Priority)boxHandle.ModelInfo;

		public string SerialNumber => Encoding.ASCII.GetString(boxHandle.SerialNumber).TrimEnd('\0');

		/// <summary>
		/// Cached after the first call, so later changes to the handle's URI are not seen.
		/// </summary>
		public Uri Uri
		{
			get
			{
				if (uri == null)
					uri = boxHandle.GetURI();

				return uri;
			}
		}

		internal IBoxHandle BoxHandle => boxHandle;
	}
}
