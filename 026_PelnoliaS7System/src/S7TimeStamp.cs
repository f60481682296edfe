using System;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System;

/// <summary>
/// Basisklasse für TimeStamps.
/// </summary>
[Serializable]
[XmlRoot(ElementName = "S7TimeStamp", Namespace = "", IsNullable = false)]
public class S7TimeStamp
{
    /// <summary>
    /// This must match the six bytes that Parse reads and that CreateStream writes.
    /// </summary>
    public const int Timestamplenght = 6;
    private readonly DateTime _defaultDatetime;
    /// <summary>
    /// These starting calendar fields are what the constructors turn into Date and TimeOfDay
    /// through Initialize.
    /// </summary>
    private int _day = 26;
    private ushort _date;
    private int _hour = 23;
    private int _minute;
    private int _month = 9;
    private int _second;
    private int _timeOfDay;
    private int _year = 1996;

    /// <summary>
    /// Konstruktor.
    /// </summary>
    public S7TimeStamp()
    {
        // The base date must be set before Initialize runs, because Initialize measures the day
        // count from it.
        _defaultDatetime = VPBaseDateTimestamps.TimeStampBase84;
        Initialize();
    }

    /// <summary>
    /// Base timestamp against which the day count and milliseconds are measured. The same base is
    /// needed to read back any stream this instance writes.
    /// </summary>
    public S7TimeStamp(DateTime baseTimeStamp)
    {
        _defaultDatetime = baseTimeStamp;
        Initialize();
    }

    /// <summary>
    /// TimeOfDay.
    /// </summary>
    [XmlAttribute]
    public int TimeOfDay
    {
        get { return _timeOfDay; }
        set { _timeOfDay = value; }
    }

    /// <summary>
    /// Date.
    /// </summary>
    [XmlAttribute]
    public ushort Date
    {
        get { return _date; }
        set { _date = value; }
    }

    /// <summary>
    /// Sekunde.
    /// </summary>
    public int Second
    {
        get { return _second; }
        set { _second = value; }
    }

    /// <summary>
    /// Minute.
    /// </summary>
    public int Minute
    {
        get { return _minute; }
        set { _minute = value; }
    }

    /// <summary>
    /// Stunde.
    /// </summary>
    public int Hour
    {
        get { return _hour; }
        set { _hour = value; }
    }

    /// <summary>
    /// Tag.
    /// </summary>
    public int Day
    {
        get { return _day; }
        set { _day = value; }
    }

    /// <summary>
    /// Monat.
    /// </summary>
    public int Month
    {
        get { return _month; }
        set { _month = value; }
    }

    /// <summary>
    /// Jahr.
    /// </summary>
    public int Year
    {
        get { return _year; }
        set { _year = value; }
    }

    /// <summary>
    /// Holds the last array built by CreateStream. Parse neither reads nor updates it.
    /// </summary>
    public byte[] Stream { get; set; }

    /// <summary>
    /// Gibt den String zum Aktualzeitpunkt im Format für den Kompiler zurück.
    /// </summary>
    public string ActualTimeAsString => ToExtendedString();

    /// <summary>
    /// Initialisierung der Date und Time.
    /// </summary>
    /// <returns>void.</returns>
    private void Initialize()
    {
        // Throws if the six calendar fields do not form a valid date, such as month 13 or day 31
        // in a month with fewer days.
        var target = new DateTime(_year, _month, _day, _hour, _minute, _second);
        var result = target.Subtract(_defaultDatetime);
        // Only whole days go into the ushort, so the range is 0 to 65535 days after the base. A
        // date before the base gives a negative day count, and the cast wraps it to a large value
        // instead of failing.
        _date = (ushort)result.Days;
        // Takes away the whole days so that only the part within the day is left. For example, 3
        // days 01:00:00 becomes 01:00:00, which is 3600000 ms.
        result = result.Subtract(new TimeSpan(result.Days, 0, 0, 0));
        // Seconds are the finest unit kept from the calendar fields, so this value is always a
        // multiple of 1000 when it comes from Initialize.
        _timeOfDay = (int)result.TotalMilliseconds;
    }

    /// <summary>
    /// Initialisierung der Datetime.
    /// </summary>
    /// <returns>void.</returns>
    public void InitializeDateTime()
    {
        // Does the reverse of Initialize. Date and TimeOfDay must already be set, for example by
        // XML deserialisation, before calling this.
        var newdatetimestamp = _defaultDatetime;
        newdatetimestamp = newdatetimestamp.AddDays(_date);
        newdatetimestamp = newdatetimestamp.AddMilliseconds(_timeOfDay);

        _year = newdatetimestamp.Year;
        _month = newdatetimestamp.Month;
        _day = newdatetimestamp.Day;
        _hour = newdatetimestamp.Hour;
        _minute = newdatetimestamp.Minute;
        _second = newdatetimestamp.Second;
    }

    /// <summary>
    /// Parst die Zeitstempelstruktur.
    /// </summary>
    /// <param name="buffer">Byte-Array.</param>
    /// <param name="startIndex">StartIndex.</param>
    /// <returns>liefert True bei Erfolg sonst False.</returns>
    public bool Parse(byte[] buffer, int startIndex)
    {
        // Rejects a null buffer, a negative start and any buffer with fewer than six bytes from
        // startIndex. On false, no field is changed. For example, a 10-byte buffer accepts
        // startIndex 0 to 4.
        if (buffer == null || buffer.Length < startIndex || buffer.Length < Timestamplenght + startIndex || startIndex < 0)
        {
            return false;
        }

        var index = startIndex;
        // Reads four bytes from startIndex as the millisecond time of day, most significant byte
        // first, the same order CreateStream writes them in. The pre-increments advance index so
        // that it ends on the last byte read.
        _timeOfDay = ByteHelper.Instance.MakeInt32Rev(buffer[index], buffer[++index], buffer[++index], buffer[++index]);

        // The next two bytes, again high byte first, give the day count from the base date.
        // Together with the four bytes above this is the whole six-byte layout.
        _date = ByteHelper.Instance.MakeUShortRev(buffer[++index], buffer[++index]);

        // The base date plus whole days plus milliseconds gives the calendar value. A time of day
        // of 86400000 or more spills into the next day here instead of failing.
        var timeSpan = new TimeSpan(_date, 0, 0, 0, _timeOfDay);
        var calcDateTime = _defaultDatetime.Add(timeSpan);
        _year = calcDateTime.Year;
        _month = calcDateTime.Month;
        _day = calcDateTime.Day;
        _hour = calcDateTime.Hour;
        _minute = calcDateTime.Minute;
        _second = calcDateTime.Second;
        return true;
    }

    /// <summary>
    /// Berechnet den Zeitstempel zur Aktualzeit.
    /// </summary>
    /// <returns>void.</returns>
    public void CalcTimeStampNow()
    {
        var datetimeNow = DateTime.Now;
        _year = datetimeNow.Year;
        _month = datetimeNow.Month;
        _day = datetimeNow.Day;
        _hour = datetimeNow.Hour;
        _minute = datetimeNow.Minute;
        _second = datetimeNow.Second;
        Initialize();
    }

    /// <summary>
    /// berechnet den Zeitstempel zum aktuellen Zeitpunkt.
    /// </summary>
    /// <returns></returns>
    public static byte[] CalcTimeStampNow(DateTime baseTime)
    {
        var datetimeNow = DateTime.Now;
        var largeYear = datetimeNow.Year;
        var largeMonth = datetimeNow.Month;
        var largeDay = datetimeNow.Day;
        var largeHour = datetimeNow.Hour;
        var largeMinute = datetimeNow.Minute;
        var largeSecond = datetimeNow.Second;

        // Rebuilds the time without its sub-second part, so the milliseconds of Now never reach
        // the stream.
        var actualDate = new DateTime(largeYear, largeMonth, largeDay, largeHour, largeMinute, largeSecond);
        var result = actualDate.Subtract(baseTime);

        // Same day and millisecond split as Initialize, and the ushort cast has the same range
        // limit.
        var newDate = (ushort)result.Days;
        result = result.Subtract(new TimeSpan(result.Days, 0, 0, 0));
        var newTimeOfDay = (int)result.TotalMilliseconds;

        var currentTimestamp = new byte[6];

        // ByteHelper.Instance is shared state. Setting Integer0 and then reading its bytes must
        // happen with nothing else using the helper in between. The bytes are written high first,
        // so the result can be read back by Parse.
        ByteHelper.Instance.Integer0 = newTimeOfDay;
        currentTimestamp[0] = ByteHelper.Instance.Byte3;
        currentTimestamp[1] = ByteHelper.Instance.Byte2;
        currentTimestamp[2] = ByteHelper.Instance.Byte1;
        currentTimestamp[3] = ByteHelper.Instance.Byte0;
        // Setting UShort0 reuses the same helper, so the int's bytes have to be copied out before
        // this line.
        ByteHelper.Instance.UShort0 = newDate;
        currentTimestamp[4] = ByteHelper.Instance.Byte1;
        currentTimestamp[5] = ByteHelper.Instance.Byte0;

        return currentTimestamp;
    }

    /// <summary>
    /// Erstellt den Bytestrom aus den TimeStamp-Einzelwerten
    /// </summary>
    /// <returns></returns>
    public byte[] CreateStream()
    {
        // Replaces Stream with a new six-byte array each call. The layout is four bytes of time of
        // day, then two bytes of day count, both high byte first.
        Stream = new byte[6];

        // Uses the stored Date and TimeOfDay, not the calendar fields. After changing Year or the
        // other calendar properties, a SetTimeStamp call or similar is needed first, or the stream
        // will be stale.
        ByteHelper.Instance.Integer0 = _timeOfDay;
        Stream[0] = ByteHelper.Instance.Byte3;
        Stream[1] = ByteHelper.Instance.Byte2;
        Stream[2] = ByteHelper.Instance.Byte1;
        Stream[3] = ByteHelper.Instance.Byte0;
        ByteHelper.Instance.UShort0 = _date;
        Stream[4] = ByteHelper.Instance.Byte1;
        Stream[5] = ByteHelper.Instance.Byte0;

        return Stream;
    }

    /// <summary>
    /// Methode für das Setzen eines TimeStamps.
    /// </summary>
    /// <param name="srcTimeStamp">Quell-TimeStamp.</param>
    /// <returns>void.</returns>
    public void SetTimeStamp(S7TimeStamp srcTimeStamp)
    {
        _year = srcTimeStamp.Year;
        _month = srcTimeStamp.Month;
        _day = srcTimeStamp.Day;
        _hour = srcTimeStamp.Hour;
        _minute = srcTimeStamp.Minute;
        _second = srcTimeStamp.Second;
        // Copies only the calendar fields from the source and then recomputes Date and TimeOfDay
        // against this instance's own base. A source with a different base still gives the same
        // calendar time.
        Initialize();
    }

    /// <summary>
    /// Methode für das Setzen eines TimeStamps.
    /// </summary>
    /// <param name="srcTime">Quellzeitstempel.</param>
    /// <returns>void.</returns>
    public void SetTimeStamp(DateTime srcTime)
    {
        _year = srcTime.Year;
        _month = srcTime.Month;
        _day = srcTime.Day;
        _hour = srcTime.Hour;
        _minute = srcTime.Minute;
        _second = srcTime.Second;
        Initialize();
    }

    /// <summary>
    /// Vergleicht zwei Zeitstempel.
    /// </summary>
    /// <param name="timeStamp">Zeitstempel.</param>
    /// <returns>Ist True wenn es sich um den selben Zeitstempel handelt.</returns>
    public bool Compare(S7TimeStamp timeStamp)
    {
        // Equality is judged on the packed Date and TimeOfDay alone. Two stamps with different
        // bases can show the same calendar time and still compare unequal. A null argument gives
        // false.
        return timeStamp != null && _timeOfDay == timeStamp.TimeOfDay && _date == timeStamp.Date;
    }

    /// <summary>
    /// Ist Kleiner.
    /// </summary>
    /// <param name="tsA">Zeitstempel A.</param>
    /// <param name="tsB">Zeitstempel B.</param>
    /// <returns>liefert True wenn Zeitstempel A kleiner Zeitstempel B ist.</returns>
    public static bool operator <(S7TimeStamp tsA, S7TimeStamp tsB)
    {
        // With either side null the result is false, so a < b and a > b can both be false.
        if (tsA == null || tsB == null)
        {
            return false;
        }
        // Compares by calendar fields to the second, unlike Compare, which uses Date and
        // TimeOfDay. Invalid field values throw here.
        var dtA = new DateTime(tsA.Year, tsA.Month, tsA.Day, tsA.Hour, tsA.Minute, tsA.Second);
        var dtB = new DateTime(tsB.Year, tsB.Month, tsB.Day, tsB.Hour, tsB.Minute, tsB.Second);
        return dtA < dtB;
    }

    /// <summary>
    /// Ist größer.
    /// </summary>
    /// <param name="tsA">Zeitstempel.</param>
    /// <param name="tsB">Zeitstempel.</param>
    /// <returns>liefert True wenn Zeitstempel A größer Zeitstempel B ist.</returns>
    public static bool operator >(S7TimeStamp tsA, S7TimeStamp tsB)
    {
        if (tsA == null || tsB == null)
        {
            return false;
        }
        var dtA = new DateTime(tsA.Year, tsA.Month, tsA.Day, tsA.Hour, tsA.Minute, tsA.Second);
        var dtB = new DateTime(tsB.Year, tsB.Month, tsB.Day, tsB.Hour, tsB.Minute, tsB.Second);
        return dtA > dtB;
    }

    /// <summary>
    /// Methode zum Bilden eines Strings aus der TimeStamp-Struktur.
    /// </summary>
    /// <returns>TimestampString.</returns>
    public string ToExtendedString()
    {
        // The text depends on the active UI culture, so it should not be parsed back under a
        // different culture.
        return ToDateTime().ToString(VPLanguageManager.Instance.ActiveCulture);
    }

    /// <summary>
    /// Konvertiert den S7TimeStamp zu einem DateTime.
    /// </summary>
    /// <returns>Gibt die Zeit der Struktur als DateTime zurück.</returns>
    public DateTime ToDateTime()
    {
        // Throws if the calendar properties were set to an impossible date.
        return new DateTime(_year, _month, _day, _hour, _minute, _second);
    }
}
