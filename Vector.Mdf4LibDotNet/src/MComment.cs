using System;

namespace Vector.Mdf4LibDotNet
{
	/// <summary>
	/// @brief wraps MDF4Lib's IComment interface in a .NET class
	/// </summary>
	internal sealed partial class MComment : IComment
	{
		private unsafe MDF4Lib.IComment* m_pInterface;

		public unsafe MComment(MDF4Lib.IComment* pComment)
		{
			m_pInterface = pComment;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetPtr()
		/// </summary>
		public unsafe IntPtr GetPtr()
		{
			return new IntPtr(m_pInterface);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetText()
		/// </summary>
		public string GetText()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetText(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetXml()
		/// </summary>
		public string GetXml()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetXml(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetPlainText()
		/// </summary>
		public string GetPlainText()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetPlainText(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetParentType()
		/// </summary>
		public CommentParentType GetParentType()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetParentType(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetCommentFieldSet()
		/// </summary>
		public ICommentFieldSet GetCommentFieldSet()
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetCommentFieldSet(CommentFieldFilterFlags.eIncludeAllFieldTypes, ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IComment::GetCommentFieldSet(Vector::Mdf4LibDotNet::CommentFieldFilterFlags)
		/// </summary>
		public ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags)
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetCommentFieldSet(filterFlags, ref errorCode);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
