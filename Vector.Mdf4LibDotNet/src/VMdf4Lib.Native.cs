using System;
using System.Runtime.InteropServices;

namespace Vector.Mdf4LibDotNet
{
	/// <summary>
	/// The library's native data: its own reference to the file manager.
	/// </summary>
	internal unsafe struct VMdf4LibData
	{
		public MDF4Lib.IFileManager* FileManager;
	}

	public partial class VMdf4Lib
	{
		~VMdf4Lib()
		{
			Dispose(false);
		}

		/// <summary>
		/// The entry point: hands out the file manager, which the caller disposes. The library keeps
		/// its own reference until it is disposed itself.
		/// </summary>
		public unsafe IFileManager GetFileManager()
		{
			if (m_pData == null)
			{
				m_pData = (VMdf4LibData*)Marshal.AllocHGlobal(sizeof(VMdf4LibData));
				m_pData->FileManager = MDF4Lib.Native.CreateFileManager();
			}
			return new MFileManager(m_pData->FileManager->AddRef());
		}

		private unsafe void ReleaseData()
		{
			if (m_pData != null)
			{
				MDF4Lib.Native.Release(m_pData->FileManager);
				Marshal.FreeHGlobal((IntPtr)m_pData);
				m_pData = null;
			}
		}
	}
}
