/*
 * Wraps a native MDF4Lib event set. Index and name lookups forward to error-code overloads and
 * discard the error, while AsArray gathers every event into a managed array by walking the indices
 * from 0 to count minus 1.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
	/// <summary>
	/// @brief wraps MDF4Lib's IEventSet interface in a .NET class
	/// </summary>
	internal sealed partial class MEventSet : IEventSet
	{
		private unsafe MDF4Lib.IEventSet* m_pInterface;

		public unsafe MEventSet(MDF4Lib.IEventSet* pInterface)
		{
			m_pInterface = pInterface;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IEventSet::GetPtr()
		/// </summary>
		public unsafe IntPtr GetPtr()
		{
			return new IntPtr(m_pInterface);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IEventSet::GetEventByIndex()
		/// </summary>
		public IEvent GetEventByIndex(ulong index)
		{
			ErrorCode errorCode = default(ErrorCode);
			return GetEventByIndex(index, ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IEventSet::GetEventSubSet()
		/// </summary>
		public IEventSet GetEventSubSet(string eventName)
		{
			ErrorCode errorCode = default(ErrorCode);
			// The name-only lookup always applies the filter that includes all event types.
			return GetEventSubSet(eventName, EventFilterFlags.eIncludeAllEventTypes, ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IEventSet::AsArray
		/// </summary>
		public IEvent[] AsArray()
		{
			ErrorCode errorCode = default(ErrorCode);
			return AsArray(ref errorCode);
		}

		public unsafe IEvent[] AsArray(ref ErrorCode errorCode)
		{
			// A null interface pointer marks a closed set: the method reports eAlreadyClosed and
			// returns null without touching the native object.
			if (m_pInterface == null)
			{
				errorCode = ErrorCode.eAlreadyClosed;
				return null;
			}

			int i;
			int eventCount = (int)GetCount();
			// An empty set returns null rather than an empty array, and errorCode keeps the value
			// the caller passed in.
			if (eventCount <= 0)
			{
				return null;
			}

			IEvent[] listOfEvents = new IEvent[eventCount];
			for (i = 0; i < eventCount; ++i)
			{
				// Stops at the first failing index. For three events where index 1 fails, null is
				// returned and errorCode holds that failure.
				listOfEvents[i] = GetEventByIndex((ulong)i, ref errorCode);
				if (errorCode != ErrorCode.eOK)
				{
					return null;
				}
			}
			return listOfEvents;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
