/*
 * Recognises HP-GL/2 plot streams and opens them as HPGL2Document pages. Identify reads the start
 * of the stream, skipping NUL and line-break bytes. It hands each recognised job header (ESC
 * sequences, @PJL lines, and the starred or 'B' headers of GetOceJob20 and GetOceJobRCF) to a
 * parser that consumes it and may report a language. The first non-empty language decides, and
 * only HPGL2, HPGL or CALS is accepted. The finally block restores the starting position on every
 * path, so detection leaves the stream where it was.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using IXVEVO.Windows.Controls;

namespace IXVEVO.Windows.Documents
{
  internal class HPGL2DocumentFactory : DocumentFactory
  {
    public override bool Identify(Stream stream)
    {
      var position = stream.Position;
      try
      {
        string language = null;
        var c = 0;
        for (; ; )
        {
          c = stream.ReadByte();
          switch (c)
          {
            case -1:
              return false;
            case '\x0000':
            case '\n':
            case '\r':
              continue;
            case '\x001B':
              stream.Seek(-1, SeekOrigin.Current);
              if (!GetPCLJob(stream, ref language))
                return false;
              break;
            case '@':
              stream.Seek(-1, SeekOrigin.Current);
              if (!GetPJLJob(stream, ref language))
                return false;
              break;
            case '*':
              stream.Seek(-1, SeekOrigin.Current);
              if (!GetOceJob20(stream, ref language))
                return false;
              break;
            default:
              // Any byte outside 'A'..'Z' rejects the stream. A 'B' is first tried as a
              // GetOceJobRCF header; if that fails (it rewinds), or for any other letter, IsHPGL2
              // decides from the same bytes.
              if (c < 'A' || c > 'Z')
                return false;
              stream.Seek(-1, SeekOrigin.Current);
              if (c != 'B' || !GetOceJobRCF(stream, ref language))
                return IsHPGL2(stream);
              break;
          }
          switch (language)
          {
            case null:
            case "":
              break;
            default:
              return language == "HPGL2" || language == "HPGL" || language == "CALS";
          }
        }
      }
      finally
      {
        stream.Seek(position, SeekOrigin.Begin);
      }
    }

    public override IDocumentPaginatorSource OpenDocumentCore(Stream stream, int page, Size size, Stream preview, Rect crop)
    {
      // The stream must be a FileStream, because only its file name is passed to the document.
      return new HPGL2Document((stream as FileStream).Name, page, size, preview, crop);
    }

    /// <summary>
    /// Skips consecutive escape sequences and returns true if at least one was consumed. The stream
    /// is left after the last sequence consumed.
    /// </summary>
    static bool GetPCLJob(Stream stream, ref string language)
    {
      var position = stream.Position;
      var start = position;
      StringBuilder sb = null;
      // Each ESC starts a sequence. A next byte in '0'..'~' completes a two-byte sequence, and one
      // in '!'..'/' starts a parameterised sequence collected up to a final byte in '@'..'^'. Any
      // other byte stops the scan, which rewinds to the end of the last complete sequence.
      while (stream.ReadByte() == 27)
      {
        var c = stream.ReadByte();
        if (c < '0' || c > '~')
        {
          if (c < '!' || c > '/')
            break;
          (sb = sb ?? new StringBuilder(16)).Length = 0;
          sb.Append((char)c);
          do
          {
            c = stream.ReadByte();
            sb.Append((char)c);
          } while ((c < '@' || c > '^') && c >= 0);
          var s = sb.ToString();
          // A sequence ending in W is followed by that many data bytes, which are skipped.
          // Example: "*b12W" has no digit at index 1, so digits are read from index 2, giving 12.
          if (s.EndsWith("W"))
          {
            var n = 0;
            for (var i = char.IsNumber(s[1]) ? 1 : 2; char.IsNumber(s[i]); i++)
              n = s[i] - '0' + n * 10;
            stream.Seek(n, SeekOrigin.Current);
          }
          switch (s)
          {
            case "%-12345X":
              language = "";
              return true;
            case "%0A":
            case "%1A":
              language = "PCL";
              return true;
            case "%0B":
            case "%1B":
              language = "HPGL2";
              return true;
          }
        }
        position = stream.Position;
      }
      stream.Seek(position, SeekOrigin.Begin);
      language = "";
      return position != start;
    }

    static bool GetPJLJob(Stream stream, ref string language)
    {
      var sb = new StringBuilder(1024, 1024);
      string[] t;
      // Blank lines are skipped, and the first line not starting with @PJL ends the block; ENTER
      // LANGUAGE = name reports the language. Otherwise success means the next byte is ESC, which
      // is left unread for GetPCLJob.
      while (GetLine(stream, ref sb))
      {
        t = GetTokens(sb.ToString());
        if (t.GetLength(0) == 0)
          continue;
        if (!t[0].StartsWith("@PJL"))
          break;
        if (t.GetLength(0) == 5 && t[1] == "ENTER" && t[2] == "LANGUAGE" && t[3] == "=")
        {
          language = t[4];
          return true;
        }
      }
      var i = stream.ReadByte();
      stream.Seek(-1, SeekOrigin.Current);
      return i == 27;
    }

    static bool GetOceJobRCF(Stream stream, ref string language)
    {
      var position = stream.Position;
      try
      {
        // The stream must start with these six bytes. Statements ending in ';' are then read,
        // dropping line breaks before a statement, until one equals ENDMF;. Only success clears
        // position to -1, so finally leaves the stream after the header; every failure rewinds.
        foreach (var c in new byte[] { 66, 69, 71, 77, 70, 32 })
          if (stream.ReadByte() != c)
            return false;
        var sb = new StringBuilder(256);
        do
        {
          sb.Length = 0;
          int c = 0;
          while (c != ';')
          {
            c = stream.ReadByte();
            switch (c)
            {
              case -1:
                return false;
              case '\n':
              case '\r':
                if (sb.Length == 0)
                  continue;
                break;
            }
            sb.Append((char)c);
          }
        } while (sb.ToString() != "ENDMF;");
        position = -1;
        language = "";
        return true;
      }
      finally
      {
        if (position >= 0)
          stream.Seek(position, SeekOrigin.Begin);
      }
    }

    static bool GetOceJob20(Stream stream, ref string language)
    {
      var position = stream.Position;
      var sb = new StringBuilder(1024, 1024);
      try
      {
        if (!GetLine(stream, ref sb) || sb.ToString() != "*OceJobBegin")
          return false;
        // Reading the mark with 65279 joins two bytes low byte first, so FF FE gives 65279 and FE
        // FF gives 65534. Later lines are decoded low-first or high-first to match, and any other
        // mark reaches return false.
        var bom = GetChar(stream, 65279);
        switch (bom)
        {
          case 65279:
          case 65534:
            for (; ; )
            {
              switch (stream.ReadByte())
              {
                case -1:
                  return false;
                // In low-first text, a line-break byte must be followed by its 0 high byte, or by
                // a '*' that is left for the next pass. For 65534, a line-break byte here fails.
                case '\n':
                  switch (bom)
                  {
                    case 65279:
                      switch (stream.ReadByte())
                      {
                        case 0:
                          continue;
                        case '*':
                          stream.Seek(-1, SeekOrigin.Current);
                          continue;
                      }
                      return false;
                  }
                  return false;
                // A starred line is read as single bytes; only *OceJobEnd or *OceJobData ends the
                // header successfully.
                case '*':
                  stream.Seek(-1, SeekOrigin.Current);
                  if (!GetLine(stream, ref sb))
                    return false;
                  switch (sb.ToString())
                  {
                    case "*OceJobEnd":
                    case "*OceJobData":
                      position = -1;
                      return true;
                  }
                  return false;
                default:
                  stream.Seek(-1, SeekOrigin.Current);
                  if (!GetLine(stream, ref sb, (ushort)bom))
                    return false;
                  var s = sb.ToString();
                  // The second token of an Emulation line becomes the language.
                  if (s.StartsWith("Emulation "))
                  {
                    var t = GetTokens(s);
                    language = t[1];
                  }
                  continue;
              }
            }
        }
        return false;
      }
      finally
      {
        if (position >= 0)
          stream.Seek(position, SeekOrigin.Begin);
      }
    }

    //	* Read characters from the stream until a new-line is found
    //	*
    //	* \param[in] stream	The stream to read the characters from.
    //	* \param[out] line		An unused string builder instance.
    //	* \param[in] bom		The byte order mark of 16-bit characters, or zero for single bytes.
    //	*
    //	* \return	True if a complete line was read, false otherwise.
    static bool GetLine(Stream stream, ref StringBuilder line, ushort bom = 0)
    {
      var position = stream.Position;
      line.Length = 0;
      for (var i = 0; i < line.MaxCapacity; i++)
      {
        var c = GetChar(stream, bom);
        // Tab and CR are kept, and a CR just before the LF is dropped. Any other control
        // character, or a line reaching MaxCapacity, rewinds to the line start, while end of
        // stream returns false without rewinding.
        switch (c)
        {
          case -1:
            return false;
          case 10:
            if (i > 0 && line[i - 1] == '\r')
              line.Length--;
            return true;
          case 9:
          case 13:
            line.Append((char)c);
            continue;
        }
        if (c < 32)
          break;
        line.Append((char)c);
      }
      stream.Seek(position, SeekOrigin.Begin);
      return false;
    }

    static int GetChar(Stream stream, ushort bom)
    {
      var c = stream.ReadByte();
      // With a mark, two bytes form one code unit; for example 41 00 under 0xFEFF gives 0x0041. A
      // missing second byte or an unknown mark returns -1.
      if (c >= 0 && bom != 0)
      {
        var d = stream.ReadByte();
        if (d >= 0)
        {
          switch (bom)
          {
            case 0xFFFE: c = d | c << 8; break;
            case 0xFEFF: c |= d << 8; break;
            default: c = -1; break;
          }
        }
        else c = d;
      }
      return c;
    }

    static string[] GetTokens(string line)
    {
      // Padding = with spaces splits "@PJL ENTER LANGUAGE=HPGL2" into the five tokens GetPJLJob
      // checks.
      return line.Replace("=", " = ").Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
    }

    static bool IsHPGL2(Stream stream)
    {
      var bom = new byte[2];
      var bytes = stream.Read(bom, 0, 2);
      stream.Seek(-bytes, SeekOrigin.Current);
      if (bytes == 2 && (bom[0] == 'I' && bom[1] == 'N' || bom[0] == 'B' && bom[1] == 'P'))
        return true;
      return false;
    }
  }
}
