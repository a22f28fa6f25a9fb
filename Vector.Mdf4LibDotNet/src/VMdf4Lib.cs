/*
 * Holds a native data pointer that starts as null and is passed to ReleaseData each time Dispose
 * runs.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
	public partial class VMdf4Lib : IDisposable
	{
		private unsafe VMdf4LibData* m_pData;

		public unsafe VMdf4Lib()
		{
			m_pData = null;
		}

		protected virtual void Dispose(bool disposing)
		{
			ReleaseData();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
