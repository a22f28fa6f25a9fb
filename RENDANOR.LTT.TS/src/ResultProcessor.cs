/*
 * Turns TestStand step results into pass/fail statuses and stored measurement records.
 * InitializeMeasurementRecording must run first: it loads the recording configuration, builds the
 * shared container spec and adds one model for each enabled output (database, CSV, MDF) to
 * _models. ProcessResult then drops skipped or non-test steps, posts failed or process-all results
 * to the user interface and, through RecordTracker, writes each allowed record to every model.
 * CleanupMeasurementRecording disposes the models. EvaluateLttStepStatus separately computes the
 * status of LTT limit steps, and both entry points release the COM references they receive before
 * returning normally.
 */
using RENDANOR.Common;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.MesDat;
using RENDANOR.LTT.MesDat.ObjectModel;
using NationalInstruments.TestStand.Interop.API;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace RENDANOR.LTT.TS
{

	public class ResultProcessor
	{
		private const string FAILED = "Failed";
		private const string PASSED = "Passed";
        private NLog.Logger _appLog = LogManager.GetLogger("ltt.app");
		
        /// <summary>
        /// Filled in the order database, CSV, MDF, one model for each enabled output type; an empty
        /// list means recording was never initialized or was cleaned up.
        /// </summary>
        private List<IMesDatModel> _models = new List<IMesDatModel>();

		/// <summary>
		/// These three stay null until InitializeMeasurementRecording runs, so ProcessResult must
		/// not reach RecordResult before then.
		/// </summary>
		private TestContainerSpec _containerSpec = null;
		private LttDataRecordingConfig _recordingConfig = null;
		private RecordTracker _recordTracker = null;


        #region public  ---------------------------------------------------------------------
        /// <summary>
        /// Returns the first model: the database model when that output is enabled, otherwise CSV,
        /// otherwise MDF, or null when none exists.
        /// </summary>
        public IMesDatModel Model
        {
            get
            {
                if (_models.Count > 0)
                {
                    return _models[0];
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Disposes every model and empties the list. After this, Model returns null and
        /// RecordResult throws while recording is switched on, until InitializeMeasurementRecording
        /// runs again.
        /// </summary>
        public void CleanupMeasurementRecording()
        {
            foreach (IMesDatModel model in _models)
            {
                model.Dispose();
            }
            _models.Clear();
        }

		/// <summary>
		/// Only step types whose name contains "LttLimitTest", such as StaticLttLimitTest or
		/// DynamicLttLimitTest, are handled; the context is released on both the early return and
		/// the normal path.
		/// </summary>
		public void EvaluateLttStepStatus(SequenceContext context)
		{
			if (!context.Step.StepType.Name.Contains("LttLimitTest"))
			{
                // This is not an LTT limit test so just ignore it.
				ReleaseComObject(context);
				context = null;
				return;
			}

			PropertyObject st = context.AsPropertyObject();

			// The data type is stored as a number and cast to the enum; it selects which Result
			// field is filled and which comparison runs below.
			LimitDataType limitDataType = (LimitDataType)(int)st.GetValNumber("Step.LimitStepData.LimitData.DataType",0);
			
			string dataSource = st.GetValString("Step.LimitStepData.DataSource", 0);
			string signalName = st.GetValString("Step.LimitStepData.LimitData.SignalName", 0);
			string limitsName = st.GetValString("Step.LimitStepData.LimitData.LimitName", 0);
			string dutType = st.GetValString("Step.LimitStepData.LimitData.DutType", 0);

			// DataSource and the LimitData name properties hold expressions, not values;
			// EvaluateEx runs each one in the step's context and returns the object it refers to,
			// which is then read with an empty lookup string.
			PropertyObject meas = st.EvaluateEx(dataSource, 0);
			PropertyObject sign = st.EvaluateEx(signalName, 0);
			PropertyObject limi = st.EvaluateEx(limitsName, 0);
			PropertyObject dutT = st.EvaluateEx(dutType, 0);

			if (context.Step.StepType.Name.Equals("StaticLttLimitTest"))
			{
				st.SetValBoolean("Step.LimitStepData.LimitData.Found", 0, true);
			}
			

			string unit = st.GetValString("Step.LimitStepData.LimitData.Unit", 0);
			st.SetValString("Step.Result.Units", 0, unit);

			// With any data type other than Numeric or String, neither switch writes a result
			// value or a status.
			switch(limitDataType)
			{
				case LimitDataType.Numeric:
					st.SetValNumber("Step.Result.Numeric", 0, meas.GetValNumber("", 16));
					break;
				case LimitDataType.String:
					st.SetValString("Step.Result.String", 0, meas.GetValString("", 0));
					break;
			}

			st.SetValString("Step.LimitStepData.Signal", 0, sign.GetValString("", 0));
			st.SetValString("Step.LimitStepData.Limit", 0, limi.GetValString("", 0));
			st.SetValString("Step.LimitStepData.DutType", 0, dutT.GetValString("", 0));

			switch(limitDataType)
			{
				case LimitDataType.Numeric:
					double meas_Val = st.GetValNumber("Step.Result.Numeric", 0);
					double min_Limit = st.GetValNumber("Step.LimitStepData.LimitData.NumVal1", 0);
					double max_Limit = st.GetValNumber("Step.LimitStepData.LimitData.NumVal2", 0);
					string comparisonType = st.GetValString("Step.LimitStepData.Comparator", 0);

					// The maximum is passed before the minimum to match the CheckLimits(value,
					// high, low, ...) parameter order.
					st.SetValString("Step.Result.Status", 0, CheckLimits(meas_Val, max_Limit, min_Limit, comparisonType));
					break;
				case LimitDataType.String:
					string measString = st.GetValString("Step.Result.String", 0);
					string expString = st.GetValString("Step.LimitStepData.LimitData.StringVal", 0);
					
					st.SetValString("Step.Result.Status", 0,  measString.Equals(expString) ?  PASSED : FAILED);
					break;
			}

			// Process additional error counters which are not directly related to the comparator result.
			if (st.Exists("Step.LimitStepData.SsvErrorCounter", 0))
			{
				// An SsvErrorCounter overrides the comparator result: 0 forces Passed even if the
				// limits failed, any positive count forces Failed, and a negative value keeps the
				// comparator's status.
				if (st.GetValNumber("Step.LimitStepData.SsvErrorCounter", 0) == 0)
				{
					st.SetValString("Step.Result.Status", 0, PASSED);
				}
				else if (st.GetValNumber("Step.LimitStepData.SsvErrorCounter", 0) > 0)
				{
					st.SetValString("Step.Result.Status", 0, FAILED);
				}
			}

			// Dispose of the COM objects.
			ReleaseComObject(meas);
			ReleaseComObject(sign);
			ReleaseComObject(limi);
			ReleaseComObject(dutT);
			ReleaseComObject(st);
			ReleaseComObject(context);
			meas = null;
			sign = null;
			limi = null;
			dutT = null;
			st = null;
			context = null;
		}


		
		
		/// <summary>
		/// Each enabled output type gets its own model, initialized for writing and given a test
		/// container built from the same spec. The stopwatch times each model's setup for the debug
		/// log.
		/// </summary>
		public void InitializeMeasurementRecording(string projectID, string orderID, string dutType, string dutName)
		{
			Stopwatch sw = new Stopwatch();
			GlobalConfig.LoadMainConfig(false);
			_recordingConfig = GlobalConfig.LoadDataRecordingConfig();
			_recordTracker = new RecordTracker(_recordingConfig);

			_containerSpec = new TestContainerSpec()
			{
				ProjectID = projectID,
				TestOrderID = orderID,
				DutType = dutType,
				DutName = dutName
			};

			_appLog.Debug("InitializeMeasurementRecording: {0}, {1}, {2}, {3}", projectID, orderID, dutType, dutName);

			if (_recordingConfig.HasOutputTypeSet(LttDataRecordingConfig.RecordingOutputTypeEnum.DATABASE))
			{
				sw.Restart();
				// Builds one database name per machine and project: for example, machine ST01 and
				// project P1 give LttMeas_ST01_P1.
				string measPaludDbName = string.Format("LttMeas_{0}_{1}", 
					Environment.MachineName,
					GlobalConfig.MainConfig.LttSettings.ProjectName);

				IMesDatModel dbModel = new MesDatDbModel(GlobalConfig.MainConfig.DbSettings.ConfigDbServer,
					GlobalConfig.MainConfig.DbSettings.ConfigDbUser,
					GlobalConfig.MainConfig.DbSettings.ConfigDbPass);
				dbModel.DecimalSeparator = _recordingConfig.DecimalSeparator;
				dbModel.Initialize(measPaludDbName, ModelDirection.Write);
				dbModel.CreateTestContainer(_containerSpec, false);
				_models.Add(dbModel);
				sw.Stop();
				_appLog.Debug("InitializeMeasurementRecording - Init DB: {0} ms", sw.ElapsedMilliseconds);
			}

			if (_recordingConfig.HasOutputTypeSet(LttDataRecordingConfig.RecordingOutputTypeEnum.CSV))
			{
				sw.Restart();
				IMesDatModel csvModel = new MesDatCsvModel();
				csvModel.DecimalSeparator = _recordingConfig.DecimalSeparator;
				csvModel.Initialize(GlobalConfig.MainConfig.Paths.DataLogsBasePath, ModelDirection.Write);
				csvModel.CreateTestContainer(_containerSpec, false);
				_models.Add(csvModel);
				sw.Stop();
				_appLog.Debug("InitializeMeasurementRecording - Init CSV: {0} ms", sw.ElapsedMilliseconds);
			}

			if (_recordingConfig.HasOutputTypeSet(LttDataRecordingConfig.RecordingOutputTypeEnum.MDF))
			{
				sw.Restart();
				// Measurements without a DutType apply to every DUT type, and the rest apply only
				// to the matching one. The list is stored on the shared spec after the database
				// and CSV containers were already created, so here only the MDF container creation
				// sees it.
				List<Measurement> measurements = _recordingConfig.Measurements
					.Where(x => x.DutType == null || x.DutType.Equals(dutType))
					.Select(x => new Measurement { ID = (uint)x.ID, Name = x.Name })
					.ToList();
				_containerSpec.Measurements = measurements;

				IMesDatModel mdfModel = new MesDatMdfModel();
				mdfModel.Initialize(GlobalConfig.MainConfig.Paths.DataLogsBasePath, ModelDirection.Write);
				mdfModel.CreateTestContainer(_containerSpec, false);
				_models.Add(mdfModel);
				sw.Stop();
				_appLog.Debug("InitializeMeasurementRecording - Init MDF: {0} ms", sw.ElapsedMilliseconds);
			}
		}

		/// <summary>
		/// Records according to the recording configuration. ProcessResultIgnoreConfig differs only
		/// in passing true as ignoreConfig to MeasurementRecordSetFactory.
		/// </summary>
		public void ProcessResult(SequenceContext context, Step step)
		{
            ProcessResult(context, step, false);
		}

        public void ProcessResultIgnoreConfig(SequenceContext context, Step step)
        {
            ProcessResult(context, step, true);
        }

		/// <summary>
		/// A step type qualifies if its name contains "Test" anywhere (for example NumericLimitTest
		/// or PassFailTest) or starts with one of the two MesSy communication names.
		/// </summary>
		public static bool IsValidResult(Step step)
		{
			return (step.StepType.Name.Contains("Test") ||
				step.StepType.Name.StartsWith(LttTsConstants.PROP_STYPE_MESSY1_COMM) ||
				step.StepType.Name.StartsWith(LttTsConstants.PROP_STYPE_MESSY2_COMM));
		}

		/// <summary>
		/// formats the passed value, depending on the given format string
		/// </summary>
		/// <param name="value"></param>
		/// <param name="formatString">
		/// A string representing the number format. Format strings are:
		/// %i to format the value as integer
		/// %x, %X, %#x, %#X format the value as hex number
		/// %b, %B, %#b, %#B fromat the value as binary number
		/// %..f format the value as floating point number with ..=number of digits to display
		/// The format string can be prepended by a descriptor text (e.g. "float:%.2f)
		/// If the value cannot be formated by the given format string the default is returned: value.ToString()
		/// </param>
		/// <returns></returns>
		public static string GetFormattedValue(object value, string formatString)
		{
			string result;
			// Any exception, including a null formatString reaching EndsWith, is swallowed, and
			// the plain ToString of value is returned instead.
			try
			{
				switch(formatString)
				{
					// With "%i", 2.5 gives "2" and 3.5 gives "4", since Convert.ToInt32 rounds
					// halves to even. With "%x", 255.0 gives "0xFF", and with "%b", 5.0 gives
					// "0b101". The hex and binary cases unbox to double, so a boxed int fails that
					// cast and ends in the fallback.
					case "%i":
						Int32 u = Convert.ToInt32(value);
						result = u.ToString();
						break;
					case "%x":
					case "%X":
					case "%#x":
					case "%#X":
						result = "0x" + Convert.ToString((uint)(double)value, 16).ToUpper();
						break;
					case "%b":
					case "%B":
					case "%#b":
					case "%#B":
						result = "0b" + Convert.ToString((uint)(double)value, 2);
						break;
					default:
						if (formatString.EndsWith("f"))
						{
							// When a non-zero digit count is extracted, the invariant culture is
							// used: for example, a count of 2 turns 3.14159 into "3.14". Otherwise
							// {0:F} uses the current culture and its default precision.
							int d = (int)Utils.ExtractNumberFromString(formatString,0);
							if (d != 0)
							{
								result = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:F" + d.ToString() + "}", value);
							}
							else
							{
								result = string.Format("{0:F}", value);
							}
						}
						else
						{
							result = value.ToString();
						}
						break;
				}
				return result;
			}
			catch (Exception)
			{
			}
			// unknown processing or any exception
			return value.ToString();
		}

        /// <summary>
        /// Steps skipped by run mode or by result status are neither shown nor recorded. A result
        /// whose ErrorNumber is -1 is still sent to the user interface but is not recorded.
        /// </summary>
        private void ProcessResult(SequenceContext context, Step step, bool ignoreConfig)
        {
            // Do not process results that are skipped.
            if (step.GetRunModeEx(Type.Missing).Equals("Skip") || step.ResultStatus == "Skipped")
            {
                ReleaseComObject(context);
                ReleaseComObject(step);
                return;
            }

            if (IsValidResult(step))
            {
                TestResult result = new TestResult(context, step);
                SendResultToGUI(context, result);
                if (result.ErrorNumber != -1)
                {
                    MeasurementRecordSetFactory recordFactory = new MeasurementRecordSetFactory(_recordingConfig, context, result, ignoreConfig);
                    RecordResult(recordFactory);
                }
            }

            ReleaseComObject(context);
            ReleaseComObject(step);
        }



		private void SendResultToGUI(SequenceContext context, TestResult result)
		{
			// Only failed results or results flagged ProcessAll reach the user interface. The
			// numeric field carries the socket index, the message code must match the one the user
			// interface listens for, and false posts the message without waiting for it to be
			// handled.
			if (result.Failed || result.ProcessAll)
			{
				int testSocketIndex = (int)context.AsPropertyObject().GetValNumber("Runstate.TestSockets.MyIndex", 0);
                context.Thread.PostUIMessageEx(UIMessageCodes.UIMsg_UserMessageBase + 20, testSocketIndex, "TestResult", result, false);
			}
		}

		/// <summary>
		/// Does nothing while recording is off and throws if recording is on but no model exists.
		/// The tracker is checked for a reset before the record is built. A record is written only
		/// when it is not null and the tracker allows it, and after writing, the tracker marks it
		/// as persisted for the current interval.
		/// </summary>
		private void RecordResult(MeasurementRecordSetFactory recordFactory)
		{
			if (DataRecordingIsTurnedOn())
			{
				if (_models.Count == 0)
				{
					throw new InvalidOperationException("data recording is not initialized");
				}

				_recordTracker.CheckForTrackerReset(recordFactory);
				MeasurementRecordSet record = recordFactory.GetRecord();
				if (record != null && _recordTracker.CanResultDataBePersisted(recordFactory))
				{
					PersistRecord(record);
					_recordTracker.SetResultAlreadyPersistedInCurrentInterval(recordFactory);
				}
			}
		}


		/// <summary>
		/// The same record goes to each model in list order; an exception from one model stops the
		/// writes to the models after it.
		/// </summary>
		private void PersistRecord(MeasurementRecordSet record)
		{
			foreach (IMesDatModel model in _models)
			{
				model.WriteMeasurement(_containerSpec, record);
			}
		}

		private bool DataRecordingIsTurnedOn()
		{
			return _recordingConfig.RecordingOutputType != LttDataRecordingConfig.RecordingOutputTypeEnum.OFF;
		}
        #endregion

        #region pvt  ---------------------------------------------------------
        /// <summary>
        /// Non-COM objects are left alone. Assigning null to the parameter does not clear the
        /// caller's reference, so callers null their own locals.
        /// </summary>
        private void ReleaseComObject(object obj)
		{
			// Only COM objects are released; TestStand objects of a plain .NET host are not.
			if (Marshal.IsComObject(obj))
			{
				Marshal.ReleaseComObject(obj);
			}
			obj = null;
		}

		/// <summary>
		/// converts a string representing a number. c# format conform number (point or comma as floating point sep)
		/// or speciffied by prefix:
		/// 0x: hex number
		/// 0b: binary number
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private double FormatedValueToDouble(string value)
		{
			if (value.StartsWith("0x"))
			{
                int resInt = int.MinValue;
                if (int.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out resInt))
                {
                    return resInt;
                }
			}
			if (value.StartsWith("0b"))
			{
                return Convert.ToInt32(value.Substring(2), 2);
			}
            return Convert.ToDouble(value.Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Single-sided comparisons use low for EQ, NE, GT and GE, and use high for LT and LE.
		/// GTLT-style pairs pass inside the range and LTGT-style pairs pass outside it: with low 1
		/// and high 5, GTLT fails at 5 while LTGT passes at 6. An unknown comparator returns an
		/// empty status.
		/// </summary>
		private string CheckLimits(double value, double high, double low, string comparisonType)
		{
			string status = string.Empty;
			switch (comparisonType)
			{
				case "EQ":
					status = (value == low) ? PASSED : FAILED;
					break;
				case "NE":
					status = (value != low) ? PASSED : FAILED;
					break;
				case "GT":
					status = (value > low) ? PASSED : FAILED;
					break;
				case "LT":
					status = (value < high) ? PASSED : FAILED;
					break;
				case "GE":
					status = (value >= low) ? PASSED : FAILED;
					break;
				case "LE":
					status = (value <= high) ? PASSED : FAILED;
					break;
				case "GTLT":
					status = ((value > low) && (value < high)) ? PASSED : FAILED;
					break;
				case "GELE":
					status = ((value >= low) && (value <= high)) ? PASSED : FAILED;
					break;
				case "GELT":
					status = ((value >= low) && (value < high)) ? PASSED : FAILED;
					break;
				case "GTLE":
					status = ((value > low) && (value <= high)) ? PASSED : FAILED;
					break;
				case "LTGT":
					status = ((value < low) || (value > high)) ? PASSED : FAILED;
					break;
				case "LEGE":
					status = ((value <= low) || (value >= high)) ? PASSED : FAILED;
					break;
				case "LTGE":
					status = ((value < low) || (value >= high)) ? PASSED : FAILED;
					break;
				case "LEGT":
					status = ((value <= low) || (value > high)) ? PASSED : FAILED;
					break;
			}
			return status;
		}
        #endregion
    }
}
