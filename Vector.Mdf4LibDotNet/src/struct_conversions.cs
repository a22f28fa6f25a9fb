/*
 * Plain data structs that pair a numeric or text key, or a min/max key range, with a numeric, text
 * or conversion result, and that describe comment fields. Their only logic is constructors that
 * copy arguments into public fields. None of them validates input, so a range with min greater
 * than max, or a null string, is stored as given.
 */
namespace Vector.Mdf4LibDotNet
{
	#region helper structures

	// 
	//	helper structures for input
	//

	public struct Value2Value
	{
		public double key;
		public double result;

		public Value2Value(double key, double result)
		{
			this.key = key;
			this.result = result;
		}
	}

	public struct Value2Text
	{
		public double key;
		public string result;

		public Value2Text(double key, string result)
		{
			this.key = key;
			this.result = result;
		}
	}

	public struct Text2Value
	{
		public string key;
		public double result;

		public Text2Value(string key, double result)
		{
			this.key = key;
			this.result = result;
		}
	}

	public struct Text2Text
	{
		public string key;
		public string result;

		public Text2Text(string key, string result)
		{
			this.key = key;
			this.result = result;
		}
	}

	/// <summary>
	/// There is no check that min is less than or equal to max; both values are kept exactly as
	/// passed.
	/// </summary>
	public struct ValueRange
	{
		public double min;
		public double max;

		public ValueRange(double min, double max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public struct ValueRange2Value
	{
		public ValueRange keyRange;
		public double result;

		/// <summary>
		/// Sets the nested range field by field; the second constructor copies min and max from an
		/// existing ValueRange.
		/// </summary>
		public ValueRange2Value(double min, double max, double result)
		{
			this.keyRange.min = min;
			this.keyRange.max = max;
			this.result = result;
		}

		public ValueRange2Value(ValueRange keyRange, double result)
		{
			this.keyRange.min = keyRange.min;
			this.keyRange.max = keyRange.max;
			this.result = result;
		}
	}

	public struct ValueRange2Text
	{
		public ValueRange keyRange;
		public string result;

		public ValueRange2Text(double min, double max, string result)
		{
			this.keyRange.min = min;
			this.keyRange.max = max;
			this.result = result;
		}

		public ValueRange2Text(ValueRange keyRange, string result)
		{
			this.keyRange.min = keyRange.min;
			this.keyRange.max = keyRange.max;
			this.result = result;
		}
	}
	#endregion

	#region TextOrConversion and accompanying structs

	/// <summary>
	/// Meant to hold either text or a conversion. Each constructor sets the unused member to null,
	/// but a direct field assignment can still set both.
	/// </summary>
	public struct TextOrConversion
	{
		public string text;
		public IConversion conversion;

		public TextOrConversion(IConversion conversion)
		{
			this.text = null;
			this.conversion = conversion;
		}
		public TextOrConversion(string text)
		{
			this.text = text;
			this.conversion = null;
		}
	}

	public struct Value2TextOrConversion
	{
		public double key;
		public TextOrConversion result;

		/// <summary>
		/// Each overload fills result so that exactly one of text and conversion is set; the
		/// TextOrConversion overload copies it as given.
		/// </summary>
		public Value2TextOrConversion(double key, IConversion result)
		{
			this.key = key;
			this.result.text = null;
			this.result.conversion = result;
		}
		public Value2TextOrConversion(double key, string result)
		{
			this.key = key;
			this.result.text = result;
			this.result.conversion = null;
		}
		public Value2TextOrConversion(double key, TextOrConversion result)
		{
			this.key = key;
			this.result = result;
		}
	}

	public struct ValueRange2TextOrConversion
	{
		public ValueRange keyRange;
		public TextOrConversion result;

		/// <summary>
		/// The six constructors combine two ways of giving the range with three ways of giving the
		/// result, each clearing the unused result member.
		/// </summary>
		public ValueRange2TextOrConversion(double min, double max, IConversion result)
		{
			this.keyRange.min = min;
			this.keyRange.max = max;
			this.result.text = null;
			this.result.conversion = result;
		}
		public ValueRange2TextOrConversion(double min, double max, string result)
		{
			this.keyRange.min = min;
			this.keyRange.max = max;
			this.result.text = result;
			this.result.conversion = null;
		}
		public ValueRange2TextOrConversion(double min, double max, TextOrConversion result)
		{
			this.keyRange.min = min;
			this.keyRange.max = max;
			this.result = result;
		}
		public ValueRange2TextOrConversion(ValueRange keyRange, IConversion result)
		{
			this.keyRange.min = keyRange.min;
			this.keyRange.max = keyRange.max;
			this.result.text = null;
			this.result.conversion = result;
		}
		public ValueRange2TextOrConversion(ValueRange keyRange, string result)
		{
			this.keyRange.min = keyRange.min;
			this.keyRange.max = keyRange.max;
			this.result.text = result;
			this.result.conversion = null;
		}
		public ValueRange2TextOrConversion(ValueRange keyRange, TextOrConversion result)
		{
			this.keyRange.min = keyRange.min;
			this.keyRange.max = keyRange.max;
			this.result = result;
		}
	}

	#endregion

	#region FieldProperties
	/// <summary>
	/// Describes one comment field. The constructors always set ro to false, and a
	/// default-initialised instance has all fields null or zero.
	/// </summary>
	public struct FieldProperties
	{
		public string name;
		public string[] values;
		public string unit;
		public string desc;
		public string lang;
		public FieldDataType type;
		public CommentFieldType fieldType;
		public bool ro;

		/// <summary>
		/// The array form marks the field as multi-value and stores the caller's array reference,
		/// not a copy.
		/// </summary>
		public FieldProperties(string name, string[] values, string unit, string desc,
			string lang, FieldDataType type)
		{
			this.name = name;
			this.values = values;
			this.unit = unit;
			this.desc = desc;
			this.lang = lang;
			this.type = type;
			fieldType = CommentFieldType.eMultiValueField;
			ro = false;
		}

		/// <summary>
		/// The single-string form marks the field as single-value. A value of "5" becomes values =
		/// ["5"], while a null value leaves values null.
		/// </summary>
		public FieldProperties(string name, string value, string unit, string desc,
			string lang, FieldDataType type)
		{
			this.name = name;
			this.values = null;
			this.unit = unit;
			this.desc = desc;
			this.lang = lang;
			this.type = type;
			fieldType = CommentFieldType.eSingleValueField;
			ro = false;
			if (value != null)
			{
				string[] array = new string[1];
				// values and array refer to the same array, so filling element 0 after the
				// assignment still shows up in values.
				values = array;
				array[0] = value;
			}
		}

		/// <summary>
		/// The shortest form assumes the string data type and single-value kind, and leaves unit,
		/// desc and lang null.
		/// </summary>
		public FieldProperties(string name, string value)
		{
			this.name = name;
			this.values = null;
			this.unit = null;
			this.desc = null;
			this.lang = null;
			this.type = FieldDataType.eFieldDataTypeString;
			fieldType = CommentFieldType.eSingleValueField;
			ro = false;
			if (value != null)
			{
				string[] _value = new string[1];
				values = _value;
				_value[0] = value;
			}
		}
	}
	#endregion
}
