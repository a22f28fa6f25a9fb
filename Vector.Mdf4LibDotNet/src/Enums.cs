namespace Vector.Mdf4LibDotNet
{
	using System;

	/// <summary>
	/// Result of a call. eSuccess and eOK are both 0: a default ErrorCode means success. The other
	/// values follow the declaration order; the native library reports the same numbers.
	/// </summary>
	public enum ErrorCode
	{
		eSuccess = 0,
		eOK = 0,
		eAlreadyClosed = 1,
		eNotImplemented = 2,
		eInvalidArgument = 3,
		eIndexOutOfRange = 4,
		eNotFound = 5,
		eFileNotFound = 6,
		eInvalidFileFormat = 7,
		eNoWriteAccess = 8,
		eNoMoreRecords = 9,
		eCanceled = 10,
		eFileExists = 11,
		eValidationFailed = 12
	}

	/// <summary>
	/// How a channel's value is stored, in the order of the MDF 4 data type numbers.
	/// </summary>
	public enum ChannelDataType
	{
		eInteger_Unsigned_LE,
		eInteger_Unsigned_BE,
		eInteger_Signed_LE,
		eInteger_Signed_BE,
		eReal_LE,
		eReal_BE,
		eString_Latin1,
		eString_UTF8,
		eString_UTF16_LE,
		eString_UTF16_BE,
		eByteArray,
		eMimeSample,
		eMimeStream,
		eCANopenDate,
		eCANopenTime
	}

	[Flags]
	public enum ChannelFlags
	{
		eFlagUnspecified = 0,
		eFlagAllValuesInvalid = 1,
		eFlagInvalBitValid = 2,
		eFlagPrecisionValid = 4
	}

	[Flags]
	public enum ChannelFilterFlags
	{
		eChannelFilterUnspecified = 0,
		eExcludeMasterChannels = 1
	}

	[Flags]
	public enum ChannelSubSetFilterFlags
	{
		eSubSetFilterFlagsUnspecified = 0,
		eIgnoreCase = 1
	}

	[Flags]
	public enum CreateFileOptionFlags
	{
		eCreateFileOptionUnspecified = 0
	}

	[Flags]
	public enum FinalizeFileOptionFlags
	{
		eFinalizeFileOptionUnspecified = 0,
		eOverwriteDestinationFile = 1
	}

	[Flags]
	public enum DataPointerOptionsFlags
	{
		eDataPointerOptionUnspecified = 0,
		eUseReadBuffer = 1
	}

	[Flags]
	public enum EventFilterFlags
	{
		eIncludeAllEventTypes = 0
	}

	[Flags]
	public enum CommentFieldFilterFlags
	{
		eIncludeAllFieldTypes = 0
	}

	/// <summary>
	/// Keep what a comment already holds, or replace it.
	/// </summary>
	public enum CommentMergeFlags
	{
		eKeepExstingInformation,
		eReplaceExistingInformation
	}

	[Flags]
	public enum ArrayPropertyFlags
	{
		eArrayPropertyUnspecified = 0
	}

	public enum ArrayType
	{
		eIsValueArray,
		eIsScalingAxis,
		eIsLookUp,
		eIsIntervalAxis,
		eIsClassificationResult
	}

	public enum CommentFieldType
	{
		eSingleValueField,
		eMultiValueField
	}

	public enum FieldDataType
	{
		eFieldDataTypeString,
		eFieldDataTypeDecimal,
		eFieldDataTypeInteger,
		eFieldDataTypeFloat,
		eFieldDataTypeBoolean,
		eFieldDataTypeDate,
		eFieldDataTypeTime,
		eFieldDataTypeDateTime
	}

	/// <summary>
	/// The conversion formulas, in the order of the MDF 4 conversion types, then the MDF 3 ones.
	/// </summary>
	public enum ConversionType
	{
		eIdentity,
		eLinear,
		eRational,
		eAlgebraic,
		eValue2ValueInterpolated,
		eValue2Value,
		eValueRange2Value,
		eValue2Text,
		eValueRange2Text,
		eText2Value,
		eText2Text,
		eBitfieldText,
		ePolynomial,
		eExponential,
		eLogarithmic
	}

	public enum EventType
	{
		eRecording,
		eRecordingInterrupt,
		eAcquisitionInterrupt,
		eStartRecordingTrigger,
		eStopRecordingTrigger,
		eTrigger,
		eMarker
	}

	public enum EventCause
	{
		eCauseOther,
		eCauseError,
		eCauseTool,
		eCauseScript,
		eCauseUser
	}

	public enum CommentParentType
	{
		eParentUnspecified,
		eParentHeader,
		eParentChannelGroup,
		eParentChannel,
		eParentEvent,
		eParentAttachment,
		eParentSourceInfo,
		eParentConversion,
		eParentDataGroup,
		eParentFileHistory
	}

	public enum BusEventType
	{
		eBusEventNone,
		eBusEventCan,
		eBusEventLin,
		eBusEventFlexRay,
		eBusEventMost,
		eBusEventEthernet
	}

	public enum CompositionType
	{
		eCompositionNone,
		eCompositionStructure,
		eCompositionArray
	}

	public enum ComponentType
	{
		eComponentNone,
		eComponentStructureMember,
		eComponentArrayElement
	}

	public enum AttachmentType
	{
		eAttachmentEmbedded,
		eAttachmentEmbeddedCompressed,
		eAttachmentExternal
	}
}
