/*
 * Holds a venue's time-zone and daylight-saving rule and moves it between the UI, venue XML and a
 * packed byte form. The rule has twelve start/end fields: week count, weekday, month, day, hour
 * and minute for each side. It also has a DST type, a zone enum and a serialized TimeZoneInfo
 * string. Construction and RevertToDefault set UTC with the USA_2007 rule through SetDefaults.
 * Property setters notify bindings, while FromXml writes the fields directly and raises nothing.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Xml;
using Venue.IFNetwork.Extensions;
namespace Venue
{
	public class TimeZoneSettings : PropertyChangedBase, ITimeZoneSettings
	{
		#region Private Members

		private DSTType _dstType;
		private GMTTimeZone _timeZone;

		private int _endDay;
		private int _endHour;
		private int _endMinute;
		private WeekCount _endCount;
		private DayOfWeek _endDOW;
		private MonthOfYear _endMonth;

		private int _startDay;
		private int _startHour;
		private int _startMinute;
		private WeekCount _startCount;
		private DayOfWeek _startDOW;
		private MonthOfYear _startMonth;
		
		private string _serializedStandardTimeZone = string.Empty;
		#endregion Private Members

		#region Constructor
		public TimeZoneSettings()
		{
			// Init the default values here so we don't get notifications.
			TimeZone = GMTTimeZone.Etc_GMT;
			// Stores UTC in TimeZoneInfo's serialized form, which
			// TimeZoneInfo.FromSerializedString can turn back into a zone.
			SerializedStandardTimeZone = TimeZoneInfo.Utc.ToSerializedString();
			// SetDefaults with USA_2007 stores DSTType.US, not USA_2007. The rule runs from the
			// second Sunday of March to the first Sunday of November, both at 02:00.
			SetDefaults(DSTType.USA_2007);
		}
		#endregion Constructor

		#region ITimeZoneSettings Interface

        /// <summary>
        /// Packs the settings into ByteArrayLength bytes in a fixed order. Bytes 0 to 12 hold DST
        /// type, start day, start month, end day, end month, start and end week count, start and
        /// end weekday, start hour and minute, then end hour and minute. Bytes 13 to 16 hold the
        /// zone value, least significant byte first. Each single-byte field keeps only its low 8
        /// bits.
        /// </summary>
        public byte[] ToByteAray()
        {
            int i = 0;
            byte[] data = new byte[ByteArrayLength];
            data[i++] = (byte)this._dstType;
            data[i++] = (byte)this._startDay;
            data[i++] = (byte)this._startMonth;
            data[i++] = (byte)this._endDay;
            data[i++] = (byte)this._endMonth;
            data[i++] = (byte)this._startCount;
            data[i++] = (byte)this._endCount;
            data[i++] = (byte)this._startDOW;
            data[i++] = (byte)this._endDOW;
            data[i++] = (byte)this._startHour;
            data[i++] = (byte)this._startMinute;
            data[i++] = (byte)this._endHour;
            data[i++] = (byte)this._endMinute;
            // Example: a zone value of 0x00000102 is written as 02, 01, 00, 00.
            data[i++] = (byte)((int)this._timeZone & 0xff);
            data[i++] = (byte)(((int)this._timeZone >> 8) & 0xff);
            data[i++] = (byte)(((int)this._timeZone >> 16) & 0xff);
            data[i++] = (byte)(((int)this._timeZone >> 24) & 0xff);
            // The assert ties the number of writes to ByteArrayLength, so adding a field means
            // changing both.
            TelnetLog.Assert(i == ByteArrayLength);
            return data;
        }
        /// <summary>
        /// Must equal the writes in ToByteAray: 13 one-byte fields plus 4 bytes for the zone.
        /// </summary>
        public int ByteArrayLength { get { return 17; } }

		public DSTType DSTType
		{
			get { return _dstType; }
			set
			{
				_dstType = value;
				NotifyOfPropertyChange(() => DSTType);
			}
		}

		public GMTTimeZone TimeZone
		{
			get { return _timeZone; }
			set
			{
				_timeZone = value;
				NotifyOfPropertyChange(() => TimeZone);
			}
		}

		public string SerializedStandardTimeZone
		{
			get { return _serializedStandardTimeZone; }
			set
			{
				_serializedStandardTimeZone = value;
				NotifyOfPropertyChange(() => SerializedStandardTimeZone);
			}
		}

		public WeekCount EndCount
		{
			get { return _endCount; }
			set
			{
				_endCount = value;
				NotifyOfPropertyChange(() => EndCount);
			}
		}

		public int EndDay
		{
			get { return _endDay; }
			set
			{
				_endDay = value;
				NotifyOfPropertyChange(() => EndDay);
			}
		}

		public int EndHour
		{
			get { return _endHour; }
			set
			{
				_endHour = value;
				NotifyOfPropertyChange(() => EndHour);
			}
		}

		public int EndMinute
		{
			get { return _endMinute; }
			set
			{
				_endMinute = value;
				NotifyOfPropertyChange(() => EndMinute);
			}
		}

		public DayOfWeek EndDOW
		{
			get { return _endDOW; }
			set
			{
				_endDOW = value;
				NotifyOfPropertyChange(() => EndDOW);
			}
		}

		public MonthOfYear EndMonth
		{
			get { return _endMonth; }
			set
			{
				_endMonth = value;
				NotifyOfPropertyChange(() => EndMonth);
			}
		}

		public WeekCount StartCount
		{
			get { return _startCount; }
			set
			{
				_startCount = value;
				NotifyOfPropertyChange(() => StartCount);
			}
		}

		public int StartDay
		{
			get { return _startDay; }
			set
			{
				_startDay = value;
				NotifyOfPropertyChange(() => StartDay);
			}
		}

		public int StartHour
		{
			get { return _startHour; }
			set
			{
				_startHour = value;
				NotifyOfPropertyChange(() => StartHour);
			}
		}

		public int StartMinute
		{
			get { return _startMinute; }
			set
			{
				_startMinute = value;
				NotifyOfPropertyChange(() => StartMinute);
			}
		}

		public DayOfWeek StartDOW
		{
			get { return _startDOW; }
			set
			{
				_startDOW = value;
				NotifyOfPropertyChange(() => StartDOW);
			}
		}

		public MonthOfYear StartMonth
		{
			get { return _startMonth; }
			set
			{
				_startMonth = value;
				NotifyOfPropertyChange(() => StartMonth);
			}
		}


		/// <summary>
		/// Both known rule types store DSTType.US and use day 1, hour 2, minute 0 at each end; they
		/// differ only in week count and month. Any other type reports a failure through TelnetLog
		/// and leaves every field unchanged.
		/// </summary>
		public void SetDefaults(DSTType type)
		{
			if (type == DSTType.USA_Legacy)
			{
				// The legacy rule runs from the first Sunday of April to the last Sunday of
				// October.
				DSTType = DSTType.US;

				StartCount = WeekCount.First;
				StartDOW = DayOfWeek.Sunday;
				StartMonth = MonthOfYear.April;
				StartDay = 1;
				StartHour = 2;
				StartMinute = 0;
				EndCount = WeekCount.Last;
				EndDOW = DayOfWeek.Sunday;
				EndMonth = MonthOfYear.October;
				EndDay = 1;
				EndHour = 2;
				EndMinute = 0;
			}
			else if (type == DSTType.USA_2007)
			{
				DSTType = DSTType.US;

				StartCount = WeekCount.Second;
				StartDOW = DayOfWeek.Sunday;
				StartMonth = MonthOfYear.March;
				StartDay = 1;
				StartHour = 2;
				StartMinute = 0;
				EndCount = WeekCount.First;
				EndDOW = DayOfWeek.Sunday;
				EndMonth = MonthOfYear.November;
				EndDay = 1;
				EndHour = 2;
				EndMinute = 0;
			}
			else
			{
				TelnetLog.Fail("TimeZoneSettings failure");
			}
		}


		/// <summary>
		/// Writes one TimeZoneInformation element with every field as an attribute, with enums
		/// written by name. An exception from the writer is passed to ExceptionTracker and not
		/// rethrown, so the caller carries on.
		/// </summary>
		public void ToXml(XmlTextWriter w)
		{
			try
			{
				w.WriteStartElement(@"TimeZoneInformation");
				w.WriteAttributeString(@"DSTType", _dstType.ToString());
				w.WriteAttributeString(@"TimeZone", _timeZone.ToString());
				w.WriteAttributeString(@"SerializedStandardTimeZone", SerializedStandardTimeZone);
				w.WriteAttributeString(@"EndCount", _endCount.ToString());
				w.WriteAttributeString(@"EndDay", _endDay.ToString());
				w.WriteAttributeString(@"EndHour", _endHour.ToString());
				w.WriteAttributeString(@"EndMinute", _endMinute.ToString());
				w.WriteAttributeString(@"EndDOW", _endDOW.ToString());
				w.WriteAttributeString(@"EndMonth", _endMonth.ToString());
				w.WriteAttributeString(@"StartCount", _startCount.ToString());
				w.WriteAttributeString(@"StartDay", _startDay.ToString());
				w.WriteAttributeString(@"StartHour", _startHour.ToString());
				w.WriteAttributeString(@"StartMinute", _startMinute.ToString());
				w.WriteAttributeString(@"StartDOW", _startDOW.ToString());
				w.WriteAttributeString(@"StartMonth", _startMonth.ToString());

				w.WriteEndElement();
			}
			catch (Exception e)
			{
				ExceptionTracker.Send(e);
			}
		}

		/// <summary>
		/// Reads the attributes that ToXml writes, advancing at most one node to reach the element.
		/// If the element isn't found, every field keeps its value.
		/// </summary>
		public void FromXml(XmlTextReader r)
		{
			try
			{
				if (r.Name != "TimeZoneInformation") r.Read();

				if (r.Name == "TimeZoneInformation")
				{
					// Each failed TryParse, including one for a missing attribute, resets its
					// field to the type's default of 0 or the enum's zero value.
					Enum.TryParse<DSTType>(r.GetAttribute(@"DSTType"), out _dstType);
					Enum.TryParse<GMTTimeZone>(r.GetAttribute(@"TimeZone"), out _timeZone);
					
					var serializedStandardTimeZone = r.GetAttribute(@"SerializedStandardTimeZone");
					// Only the serialized zone is kept when its attribute is blank, so a file
					// without it keeps the current value, such as the UTC default set by the
					// constructor.
					if (!string.IsNullOrWhiteSpace(serializedStandardTimeZone))
						_serializedStandardTimeZone = serializedStandardTimeZone;

					Enum.TryParse<WeekCount>(r.GetAttribute(@"EndCount"), out _endCount);
					int.TryParse(r.GetAttribute(@"EndDay"), out _endDay);
					int.TryParse(r.GetAttribute(@"EndHour"), out _endHour);
					int.TryParse(r.GetAttribute(@"EndMinute"), out _endMinute);
					Enum.TryParse<DayOfWeek>(r.GetAttribute(@"EndDOW"), out _endDOW);
					Enum.TryParse<MonthOfYear>(r.GetAttribute(@"EndMonth"), out _endMonth);
					Enum.TryParse<WeekCount>(r.GetAttribute(@"StartCount"), out _startCount);
					int.TryParse(r.GetAttribute(@"StartDay"), out _startDay);
					int.TryParse(r.GetAttribute(@"StartHour"), out _startHour);
					int.TryParse(r.GetAttribute(@"StartMinute"), out _startMinute);
					Enum.TryParse<DayOfWeek>(r.GetAttribute(@"StartDOW"), out _startDOW);
					Enum.TryParse<MonthOfYear>(r.GetAttribute(@"StartMonth"), out _startMonth);
				}
			}
			catch (Exception e)
			{
				ExceptionTracker.Send(e);
			}
		}

		/// <summary>
		/// Sets the same values as the constructor, and each assignment raises its own
		/// property-change notification.
		/// </summary>
		public void RevertToDefault()
		{
			TimeZone = GMTTimeZone.Etc_GMT;
			SerializedStandardTimeZone = TimeZoneInfo.Utc.ToSerializedString();
			SetDefaults(DSTType.USA_2007);
		}

		/// <summary>
		/// Raised only when a caller invokes this method; none of the property setters raise it.
		/// </summary>
		public void NotifyTimeZoneInfoChanged()
		{
			if (TimeZoneInfoChanged != null)
				TimeZoneInfoChanged(this, EventArgs.Empty);
		}

		public event EventHandler TimeZoneInfoChanged;
		#endregion ITimeZoneSettings Interface

		#region ICloneable Interface

		/// <summary>
		/// The new instance starts from the constructor defaults, which Copy then overwrites field
		/// by field.
		/// </summary>
		public object Clone()
		{
			var newTimeZoneSettings = new TimeZoneSettings();
			newTimeZoneSettings.Copy(this);

			return newTimeZoneSettings;
		}

		/// <summary>
		/// Copies through the public properties, so every field raises a notification on this
		/// instance.
		/// </summary>
		public void Copy(ITimeZoneSettings timeZoneInfo)
		{
			DSTType = timeZoneInfo.DSTType;
			TimeZone = timeZoneInfo.TimeZone;
			SerializedStandardTimeZone = timeZoneInfo.SerializedStandardTimeZone;

			EndCount = timeZoneInfo.EndCount;
			EndDay = timeZoneInfo.EndDay;
			EndHour = timeZoneInfo.EndHour;
			EndMinute = timeZoneInfo.EndMinute;
			EndDOW = timeZoneInfo.EndDOW;
			EndMonth = timeZoneInfo.EndMonth;

			StartCount = timeZoneInfo.StartCount;
			StartDay = timeZoneInfo.StartDay;
			StartHour = timeZoneInfo.StartHour;
			StartMinute = timeZoneInfo.StartMinute;
			StartDOW = timeZoneInfo.StartDOW;
			StartMonth = timeZoneInfo.StartMonth;
		}
		#endregion ICloneable Interface

		#region Object Overrides

		/// <summary>
		/// Compares the zone enum, all twelve start/end fields and the serialized zone, the last
		/// ignoring case. A null or non-TimeZoneSettings argument returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			TimeZoneSettings otherTimeZoneInfo = obj as TimeZoneSettings;
			if (otherTimeZoneInfo == null)
			{
				return false;
			}

			bool isEqual =
				(_timeZone == otherTimeZoneInfo.TimeZone)									&&
				(this.StartCount == otherTimeZoneInfo.StartCount)							&&
				(this.StartDOW == otherTimeZoneInfo.StartDOW)								&&
				(this.StartMonth == otherTimeZoneInfo.StartMonth)							&&
				(this.StartDay == otherTimeZoneInfo.StartDay)								&&
				(this.StartHour == otherTimeZoneInfo.StartHour)								&&
				(this.StartMinute == otherTimeZoneInfo.StartMinute)							&&
				(this.EndCount == otherTimeZoneInfo.EndCount)								&&
				(this.EndDOW == otherTimeZoneInfo.EndDOW)									&&
				(this.EndMonth == otherTimeZoneInfo.EndMonth)								&&
				(this.EndDay == otherTimeZoneInfo.EndDay)									&&
				(this.EndHour == otherTimeZoneInfo.EndHour)									&&
				(this.EndMinute == otherTimeZoneInfo.EndMinute)
				&& String.Equals(SerializedStandardTimeZone, otherTimeZoneInfo.SerializedStandardTimeZone, StringComparison.InvariantCultureIgnoreCase);

			return isEqual;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		#endregion Object Overrides
	}
}
