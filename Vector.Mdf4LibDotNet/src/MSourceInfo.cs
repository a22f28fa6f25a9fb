using System;

namespace Vector.Mdf4LibDotNet
{
	/// <summary>
	/// @brief wraps MDF4Lib's ISourceInfo interface in a .NET class
	/// </summary>
	internal sealed partial class MSourceInfo : ISourceInfo
	{
		private unsafe MDF4Lib.ISourceInfo* m_pSourceInfo;

		public unsafe MSourceInfo(MDF4Lib.ISourceInfo* pSourceInfo)
		{
			m_pSourceInfo = pSourceInfo;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::ISourceInfo::GetPtr()
		/// </summary>
		public unsafe IntPtr GetPtr()
		{
			return new IntPtr(m_pSourceInfo);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::ISourceInfo::GetName()
		/// </summary>
		public string GetName()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetName(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::ISourceInfo::GetPath()
		/// </summary>
		public string GetPath()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetPath(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::ISourceInfo::GetComment()
		/// </summary>
		public IComment GetComment()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetComment(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::ISourceInfo::GetBusChannelNumber()
		/// </summary>
		public uint GetBusChannelNumber()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetBusChannelNumber(ref errorCode);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
