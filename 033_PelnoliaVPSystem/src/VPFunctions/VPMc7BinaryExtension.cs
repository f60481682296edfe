/*
 * Compares a locally held MC7 block stream, field by field, with one read online: the code length
 * in the header, a checksum near the end, and two six-byte timestamps. Each comparison is from the
 * local side's point of view, so LessThen means the local value is smaller. NonCompare is returned
 * when lengths or null inputs rule out a comparison. ParseMc7TimeStamp decodes each timestamp as a
 * millisecond count plus a day count, both added to a base date.
 */
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPFunctions
{
  // Überprüfen, ob die CodeLength der Offline mc7 Datei <= mc7StreamOnline
  public static class VPMc7BinaryExtension
  {
    /// <summary>
    /// Builds a 16-bit value from bytes 34 and 35 of each stream through ByteHelper, with the bytes
    /// passed in swapped order. It compares only when both streams have the same length; a null
    /// local stream or a length mismatch gives NonCompare, and a null online stream throws.
    /// </summary>
    public static EVPCompareResult CodeUnitCheckOnOfflineCodeLength(this IVPBinaryContentOwner owner, byte[] mc7StreamOnline)
    {
      // Länge ohne ChecksummBlock
      if (owner.Stream?.Length == mc7StreamOnline.Length)
      {
        var newCodeLength = new ByteHelper { Byte0 = owner.Stream[35], Byte1 = owner.Stream[34] };
        var codeLength = new ByteHelper { Byte0 = mc7StreamOnline[35], Byte1 = mc7StreamOnline[34] };
        if (newCodeLength.UShort0 == codeLength.UShort0)
          return EVPCompareResult.Equal;
        if (newCodeLength.UShort0 < codeLength.UShort0)
          return EVPCompareResult.LessThen;
        if (newCodeLength.UShort0 > codeLength.UShort0)
          return EVPCompareResult.GreaterThen;
      }
      return EVPCompareResult.NonCompare;
    }

    // Überprüfen ob die Chechsumme im StreamModel ungleich 0x00 ist mit der im StreamOnline
    public static EVPCompareResult CheckTheChecksum(this IVPBinaryContentOwner owner, byte[] mc7StreamOnline)
    {
      // Länge inkl. ChecksummBlock
      if (owner.Stream?.Length == mc7StreamOnline.Length)
      {
        // Checksumme
        var newChecksum = new ByteHelper { Byte0 = owner.Stream[owner.Stream.Length - 9], Byte1 = owner.Stream[owner.Stream.Length - 10] };
        // The checksum is taken from the bytes 10th and 9th from the end of each stream, again
        // passed to ByteHelper in swapped order.
        var checksum = new ByteHelper { Byte0 = mc7StreamOnline[mc7StreamOnline.Length - 9], Byte1 = mc7StreamOnline[mc7StreamOnline.Length - 10] };
        // --> S7 Optimiert
        if (mc7StreamOnline[mc7StreamOnline.Length - 5] != 0x0A)
          return EVPCompareResult.Equal;

        // Reached only when the online stream's fifth-from-last byte is 0x0A; otherwise Equal has
        // already been returned. An online checksum of 0 also counts as Equal, whatever the local
        // value.
        if (newChecksum.UShort0 == checksum.UShort0 || checksum.UShort0 == 0)
          return EVPCompareResult.Equal;
        if (newChecksum.UShort0 < checksum.UShort0)
          return EVPCompareResult.LessThen;
        if (newChecksum.UShort0 > checksum.UShort0)
          return EVPCompareResult.GreaterThen;
      }
      return EVPCompareResult.NonCompare;
    }

    /// <summary>
    /// Compares the header timestamps at offset 22; both streams must be at least 34 bytes long,
    /// and null on either side gives NonCompare.
    /// </summary>
    public static EVPCompareResult CompareHeaderTimeStamp(this IVPBinaryContentOwner owner, byte[] mc7StreamOnline)
    {
      if (mc7StreamOnline == null || owner.Stream == null)
      {
        return EVPCompareResult.NonCompare;
      }

      // Überprüfen, ob mc7-Stream-Bytes vorhanden sind
      if (mc7StreamOnline.Length < 34 || owner.Stream.Length < 34)
      {
        return EVPCompareResult.NonCompare;
      }

      // Alle mc7-Header-Timestamps holen
      var localHeaderTimestamp = ParseMc7TimeStamp(owner.Stream, 22, VPBaseDateTimestamps.S7TimestampBase84Instance);
      var onlineHeaderTimestamp = ParseMc7TimeStamp(mc7StreamOnline, 22, VPBaseDateTimestamps.S7TimestampBase84Instance);

      // Timestamps vergleichen
      if (localHeaderTimestamp == onlineHeaderTimestamp)
      {
        return EVPCompareResult.Equal;
      }
      if (localHeaderTimestamp < onlineHeaderTimestamp)
      {
        return EVPCompareResult.LessThen;
      }
      if (localHeaderTimestamp > onlineHeaderTimestamp)
      {
        return EVPCompareResult.GreaterThen;
      }
      return EVPCompareResult.NonCompare;
    }

    /// <summary>
    /// Same as CompareHeaderTimeStamp, but for the code timestamp at offset 16; the 22-byte guard
    /// covers exactly bytes 16 to 21.
    /// </summary>
    public static EVPCompareResult CompareCodeTimeStamp(this IVPBinaryContentOwner owner, byte[] mc7StreamOnline)
    {
      if (mc7StreamOnline == null || owner.Stream == null)
      {
        return EVPCompareResult.NonCompare;
      }

      // Überprüfen, ob mc7-Stream-Bytes vorhanden sind
      if (mc7StreamOnline.Length < 22 || owner.Stream.Length < 22)
      {
        return EVPCompareResult.NonCompare;
      }

      // Alle mc7-Code-Timestamps holen
      var localHeaderTimestamp = ParseMc7TimeStamp(owner.Stream, 16, VPBaseDateTimestamps.S7TimestampBase84Instance);
      var onlineHeaderTimestamp = ParseMc7TimeStamp(mc7StreamOnline, 16, VPBaseDateTimestamps.S7TimestampBase84Instance);

      // Timestamps vergleichen
      if (localHeaderTimestamp == onlineHeaderTimestamp)
      {
        return EVPCompareResult.Equal;
      }
      if (localHeaderTimestamp < onlineHeaderTimestamp)
      {
        return EVPCompareResult.LessThen;
      }
      if (localHeaderTimestamp > onlineHeaderTimestamp)
      {
        return EVPCompareResult.GreaterThen;
      }
      return EVPCompareResult.NonCompare;
    }

    // Länge des Timestamp-Arrays in Byte
    public static int TimestampLenght => 6;

    /// <summary>
    /// Reads six bytes from startIndex: four through MakeInt32Rev as milliseconds, then two through
    /// MakeUShortRev as days, and adds both to baseTimeStamp. For example, 3,600,000 ms and 1 day
    /// give base plus 1 day 1 hour. A null buffer, a negative start or fewer than six bytes returns
    /// baseTimeStamp unchanged.
    /// </summary>
    public static System.DateTime ParseMc7TimeStamp(byte[] buffer, int startIndex, System.DateTime baseTimeStamp)
    {
      if (buffer == null || buffer.Length < startIndex || buffer.Length < (TimestampLenght + startIndex) || (startIndex < 0))
      {
        return baseTimeStamp;
      }

      // 1. bis 4. Byte auslesen (Millisekunden)
      var startIndexHours = ByteHelper.Instance.MakeInt32Rev(buffer[startIndex++],
                                                buffer[startIndex++],
                                                buffer[startIndex++],
                                                buffer[startIndex++]);

      // 5. und 6. Byte immer nur swappen (Tage)
      var startDays = ByteHelper.Instance.MakeUShortRev(buffer[startIndex++],
                                                          buffer[startIndex++]);
      // The TimeSpan constructor normalizes milliseconds beyond one day, so the millisecond field
      // need not stay below 86,400,000.
      var detDays = new System.TimeSpan(startDays, 0, 0, 0, startIndexHours);

      // Tage und Millisekunden auf Timestaps addieren
      return baseTimeStamp.Add(detDays);
    }

  }
}
