// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// This file: the TDS wire format (packets, tokens, RPC parameters) as System.Data.SqlClient speaks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Encodes and decodes the TDS messages exchanged with SqlClient. TdsPacketReader joins packets
    /// into one message, and PayloadReader walks a request, with Param decoding RPC parameters.
    /// TdsWriter buffers response tokens and then Send cuts them into packets.
    /// </summary>
    static class TdsType
    {
        public const byte Null = 0x1F, Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F,
            DateTim4 = 0x3A, Flt4 = 0x3B, Money = 0x3C, DateTime = 0x3D, Flt8 = 0x3E, Money4 = 0x7A,
            Guid = 0x24, IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D,
            MoneyN = 0x6E, DateTimN = 0x6F, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B,
            BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
            Text = 0x23, NText = 0x63, Image = 0x22, Xml = 0xF1;
    }

    /// <summary>A column of a result set, in SQL Server terms.</summary>
    class ColInfo
    {
        public string Name;
        public byte Type;          // IntN, DecimalN, NVarChar, DateTimN, BitN, FltN, BigVarBinary
        public int Length;         // IntN/FltN byte size; NVarChar max bytes (0xFFFF = max)
        public byte Precision, Scale;
        public bool Nullable = true;
        public bool IsKey;
        public bool Identity;
    }

    /// <summary>A received RPC / sp_executesql parameter.</summary>
    class RpcParam
    {
        public string Name;
        public byte Type;
        public object Value;       // null for SQL NULL
    }

    class TdsPacketReader
    {
        readonly Stream s;
        public TdsPacketReader(Stream s) { this.s = s; }

        void ReadExact(byte[] buf, int off, int n)
        {
            while (n > 0)
            {
                int r = s.Read(buf, off, n);
                if (r <= 0) throw new EndOfStreamException();
                off += r; n -= r;
            }
        }

        /// <summary>Reads one message (all packets up to EOM). Returns type, or -1 at end.</summary>
        public int ReadMessage(out byte[] payload, out byte firstStatus)
        {
            var ms = new MemoryStream();
            byte type = 0; firstStatus = 0; bool first = true;
            var hdr = new byte[8];
            while (true)
            {
                try { ReadExact(hdr, 0, 8); }
                catch (EndOfStreamException) { if (first) { payload = null; return -1; } throw; }
                catch (IOException) { payload = null; return -1; }
                int len = (hdr[2] << 8) | hdr[3];
                if (first) { type = hdr[0]; firstStatus = hdr[1]; first = false; }
                var body = new byte[len - 8];
                ReadExact(body, 0, body.Length);
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) break;
            }
            payload = ms.ToArray();
            return type;
        }
    }

    /// <summary>Builds a response (token stream) and sends it in packets.</summary>
    class TdsWriter
    {
        readonly MemoryStream buf = new MemoryStream();
        public int PacketSize = 4096;

        public void Byte(byte b) => buf.WriteByte(b);
        public void Bytes(byte[] b) => buf.Write(b, 0, b.Length);
        public void UShort(int v) { buf.WriteByte((byte)v); buf.WriteByte((byte)(v >> 8)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void UInt(uint v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void USVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public long Position => buf.Length;

        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public void Send(Stream s, byte type = 0x04)
        {
            var data = buf.ToArray();
            buf.SetLength(0);
            int max = PacketSize - 8;
            int off = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                // The SPID field carries the same fixed value for every connection, unlike SQL
                // Server, which sends each session's own id there.
                p[4] = 0; p[5] = 0x33; p[6] = id++; p[7] = 0;
                Array.Copy(data, off, p, 8, n);
                s.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            s.Flush();
        }

        // ---- tokens ----
        public const ushort DoneFinal = 0, DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;

        public void Done(byte token, ushort status, ushort curCmd, long rows)
        {
            Byte(token); UShort(status); UShort(curCmd); Long(rows);
        }

        public void EnvChange(byte type, string newV, string oldV)
        {
            var t = new TdsWriter();
            t.Byte(type); t.BVarChar(newV); t.BVarChar(oldV);
            var d = t.buf.ToArray();
            Byte(0xE3); UShort(d.Length); Bytes(d);
        }

        public void EnvChangeBytes(byte type, byte[] newV, byte[] oldV)
        {
            Byte(0xE3); UShort(1 + 1 + newV.Length + 1 + oldV.Length);
            Byte(type); Byte((byte)newV.Length); Bytes(newV); Byte((byte)oldV.Length); Bytes(oldV);
        }

        public void Error(int number, byte cls, string msg, byte state = 1, bool info = false)
        {
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            var t = new TdsWriter();
            // The server name is fixed, the procedure name is empty and the line number is always
            // 1, unlike SQL Server, which reports the line of the batch that failed.
            t.Int(number); t.Byte(state); t.Byte(cls); t.USVarChar(msg); t.BVarChar("MULTIMARKER2010"); t.BVarChar(""); t.Int(1);
            var d = t.buf.ToArray();
            Byte(info ? (byte)0xAB : (byte)0xAA); UShort(d.Length); Bytes(d);
        }

        public void LoginAck()
        {
            var t = new TdsWriter();
            t.Byte(1); t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            t.BVarChar("Microsoft SQL Server");
            t.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
            var d = t.buf.ToArray();
            Byte(0xAD); UShort(d.Length); Bytes(d);
        }

        public void ColMetadata(List<ColInfo> cols)
        {
            Byte(0x81); UShort(cols.Count);
            foreach (var c in cols)
            {
                UInt(0);
                // usUpdateable (bits 2-3) = 2 "unknown", as SQL Server sends for table columns;
                // SqlClient masks the flags with 0x0B, so 1 ("read/write") would read as read-only
                int flags = (c.Nullable ? 0x01 : 0) | 0x08;
                if (c.Identity) flags |= 0x10;
                UShort(flags);
                Byte(c.Type);
                switch (c.Type)
                {
                    case TdsType.IntN: case TdsType.FltN: case TdsType.BitN: case TdsType.DateTimN:
                        Byte((byte)c.Length); break;
                    case TdsType.DecimalN: case TdsType.NumericN:
                        Byte(DecLen(c.Precision)); Byte(c.Precision); Byte(c.Scale); break;
                    case TdsType.NVarChar:
                        UShort(c.Length); Bytes(Collation); break;
                    case TdsType.BigVarBinary:
                        UShort(c.Length); break;
                }
                BVarChar(c.Name);
            }
        }

        public static byte DecLen(int prec) => (byte)(prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17);

        public void Row(List<ColInfo> cols, object[] vals)
        {
            Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], vals[i]);
        }

        void Value(ColInfo c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case TdsType.IntN:
                    if (isNull) { Byte(0); return; }
                    Byte((byte)c.Length);
                    long l = Convert.ToInt64(v);
                    if (c.Length == 1) Byte((byte)l);
                    else if (c.Length == 2) UShort((int)l);
                    else if (c.Length == 4) Int((int)l);
                    else Long(l);
                    return;
                case TdsType.BitN:
                    if (isNull) { Byte(0); return; }
                    Byte(1); Byte((byte)(Convert.ToBoolean(v) ? 1 : 0)); return;
                case TdsType.FltN:
                    if (isNull) { Byte(0); return; }
                    Byte((byte)c.Length);
                    if (c.Length == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(v)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
                    return;
                case TdsType.DateTimN:
                    if (isNull) { Byte(0); return; }
                    Byte(8); WriteDateTime(ToDateTime(v)); return;
                case TdsType.DecimalN: case TdsType.NumericN:
                    if (isNull) { Byte(0); return; }
                    {
                        decimal d = Convert.ToDecimal(v);
                        byte len = DecLen(c.Precision);
                        Byte(len);
                        Byte((byte)(d < 0 ? 0 : 1));
                        decimal scaled = Math.Abs(Math.Round(d, c.Scale, MidpointRounding.AwayFromZero));
                        BigInteger bi = new BigInteger(scaled);
                        // multiply by 10^scale exactly
                        bi = new BigInteger(decimal.Truncate(scaled));
                        decimal frac = scaled - decimal.Truncate(scaled);
                        bi *= BigInteger.Pow(10, c.Scale);
                        bi += new BigInteger(decimal.Round(frac * Pow10(c.Scale)));
                        var mag = bi.ToByteArray();
                        var outb = new byte[len - 1];
                        Array.Copy(mag, outb, Math.Min(mag.Length, outb.Length));
                        Bytes(outb);
                    }
                    return;
                case TdsType.NVarChar:
                    {
                        if (c.Length == 0xFFFF)
                        {
                            if (isNull) { Long(-1); return; }
                            var b = Encoding.Unicode.GetBytes(ToText(v));
                            Long(b.Length);
                            if (b.Length > 0) { Int(b.Length); Bytes(b); }
                            Int(0);
                            return;
                        }
                        if (isNull) { UShort(0xFFFF); return; }
                        var bb = Encoding.Unicode.GetBytes(ToText(v));
                        UShort(bb.Length); Bytes(bb); return;
                    }
                case TdsType.BigVarBinary:
                    {
                        if (isNull) { UShort(0xFFFF); return; }
                        var b = (byte[])v; UShort(b.Length); Bytes(b); return;
                    }
            }
        }

        static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

        public static string ToText(object v)
        {
            switch (v)
            {
                case string s: return s;
                case DateTime dt: return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                case bool b: return b ? "1" : "0";
                case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }

        static DateTime ToDateTime(object v)
        {
            switch (v)
            {
                case DateTime d: return d;
                case DateOnly d: return d.ToDateTime(TimeOnly.MinValue);
                case DateTimeOffset o: return o.LocalDateTime;
                default: return Convert.ToDateTime(v, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        void WriteDateTime(DateTime d)
        {
            var basis = new DateTime(1900, 1, 1);
            int days = (int)(d.Date - basis).TotalDays;
            long ticks = (d - d.Date).Ticks; // 100ns
            uint t300 = (uint)Math.Round(ticks * 300.0 / TimeSpan.TicksPerSecond);
            if (t300 >= 25920000) { t300 = 0; days++; }
            Int(days); UInt(t300);
        }
    }

    /// <summary>Reads little-endian values from a received payload.</summary>
    class PayloadReader
    {
        public readonly byte[] B; public int P;
        public PayloadReader(byte[] b, int p = 0) { B = b; P = p; }
        public bool End => P >= B.Length;
        public byte Byte() => B[P++];
        public int UShort() { int v = B[P] | (B[P + 1] << 8); P += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(B, P); P += 4; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(B, P); P += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(B, P); P += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(B, P, r, 0, n); P += n; return r; }
        public string Unicode(int chars) { var s = Encoding.Unicode.GetString(B, P, chars * 2); P += chars * 2; return s; }
        public string BVarChar() => Unicode(Byte());

        public void SkipAllHeaders()
        {
            if (B.Length < 4) return;
            int total = BitConverter.ToInt32(B, P);
            if (total >= 4 && total <= B.Length - P) P += total;
        }

        public byte[] Plp()
        {
            ulong total = (ulong)Long();
            if (total == 0xFFFFFFFFFFFFFFFF) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = Int();
                if (n == 0) break;
                ms.Write(B, P, n); P += n;
            }
            return ms.ToArray();
        }

        static DateTime Basis = new DateTime(1900, 1, 1);

        /// <summary>Reads TYPE_INFO + value of one RPC parameter.</summary>
        public RpcParam Param()
        {
            var p = new RpcParam();
            p.Name = BVarChar();
            // The status flags are read and dropped, so a parameter flagged as an output parameter
            // is decoded like an input one here, unlike SQL Server.
            byte status = Byte();
            byte type = Byte();
            p.Type = type;
            switch (type)
            {
                case TdsType.Null: p.Value = null; return p;
                case TdsType.Int1: p.Value = (int)Byte(); return p;
                case TdsType.Bit: p.Value = Byte() != 0; return p;
                case TdsType.Int2: p.Value = (int)(short)UShort(); return p;
                case TdsType.Int4: p.Value = Int(); return p;
                case TdsType.Int8: p.Value = Long(); return p;
                case TdsType.Flt4: p.Value = (double)BitConverter.ToSingle(Bytes(4), 0); return p;
                case TdsType.Flt8: p.Value = BitConverter.ToDouble(Bytes(8), 0); return p;
                case TdsType.DateTime: p.Value = ReadDateTime(8); return p;
                case TdsType.DateTim4: p.Value = ReadDateTime(4); return p;
                case TdsType.Money: p.Value = ReadMoney(8); return p;
                case TdsType.Money4: p.Value = ReadMoney(4); return p;
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.MoneyN: case TdsType.DateTimN: case TdsType.Guid:
                    {
                        Byte(); // max len
                        int len = Byte();
                        if (len == 0) { p.Value = null; return p; }
                        switch (type)
                        {
                            case TdsType.IntN:
                                p.Value = len == 1 ? (object)(int)Byte() : len == 2 ? (int)(short)UShort() : len == 4 ? (object)Int() : Long(); break;
                            case TdsType.BitN: p.Value = Byte() != 0; break;
                            case TdsType.FltN: p.Value = len == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0); break;
                            case TdsType.MoneyN: p.Value = ReadMoney(len); break;
                            case TdsType.DateTimN: p.Value = ReadDateTime(len); break;
                            case TdsType.Guid: p.Value = new Guid(Bytes(16)).ToString(); break;
                        }
                        return p;
                    }
                case TdsType.DecimalN: case TdsType.NumericN:
                    {
                        Byte(); Byte(); byte scale = Byte();
                        int len = Byte();
                        if (len == 0) { p.Value = null; return p; }
                        byte sign = Byte();
                        var mag = Bytes(len - 1);
                        var ext = new byte[mag.Length + 1]; Array.Copy(mag, ext, mag.Length);
                        var bi = new BigInteger(ext);
                        string digits = bi.ToString().PadLeft(scale + 1, '0');
                        string s = scale > 0 ? digits.Substring(0, digits.Length - scale) + "." + digits.Substring(digits.Length - scale) : digits;
                        p.Value = decimal.Parse((sign == 0 ? "-" : "") + s, System.Globalization.CultureInfo.InvariantCulture);
                        return p;
                    }
                case TdsType.DateN:
                    {
                        int len = Byte();
                        if (len == 0) { p.Value = null; return p; }
                        var b = Bytes(3); int days = b[0] | (b[1] << 8) | (b[2] << 16);
                        p.Value = new DateTime(1, 1, 1).AddDays(days); return p;
                    }
                case TdsType.TimeN: case TdsType.DateTime2N: case TdsType.DateTimeOffsetN:
                    {
                        byte scale = Byte();
                        int len = Byte();
                        if (len == 0) { p.Value = null; return p; }
                        var b = Bytes(len);
                        int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                        var tb = new byte[8]; Array.Copy(b, tb, tlen);
                        long t = BitConverter.ToInt64(tb, 0);
                        for (int i = scale; i < 7; i++) t *= 10;
                        if (type == TdsType.TimeN) { p.Value = new TimeSpan(t).ToString(); return p; }
                        int days = b[tlen] | (b[tlen + 1] << 8) | (b[tlen + 2] << 16);
                        // For DateTimeOffsetN the trailing offset bytes are never read, so the
                        // value comes back as a plain DateTime without its offset, unlike SQL
                        // Server, which keeps the offset.
                        p.Value = new DateTime(1, 1, 1).AddDays(days).AddTicks(t);
                        return p;
                    }
                case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    {
                        int max = UShort();
                        bool isText = type != TdsType.BigVarBinary && type != TdsType.BigBinary;
                        if (isText) Bytes(5);
                        byte[] data;
                        if (max == 0xFFFF) data = Plp();
                        else
                        {
                            int len = UShort();
                            data = len == 0xFFFF ? null : Bytes(len);
                        }
                        if (data == null) { p.Value = null; return p; }
                        if (type == TdsType.NVarChar || type == TdsType.NChar) p.Value = Encoding.Unicode.GetString(data);
                        else if (isText) p.Value = Encoding.Latin1.GetString(data);
                        else p.Value = data;
                        return p;
                    }
                case TdsType.Text: case TdsType.NText: case TdsType.Image:
                    {
                        Int();
                        if (type != TdsType.Image) Bytes(5);
                        int len = Int();
                        if (len == -1) { p.Value = null; return p; }
                        var data = Bytes(len);
                        p.Value = type == TdsType.NText ? Encoding.Unicode.GetString(data) : type == TdsType.Text ? (object)Encoding.Latin1.GetString(data) : data;
                        return p;
                    }
                case TdsType.Xml:
                    {
                        byte schemaPresent = Byte();
                        if (schemaPresent != 0) { BVarChar(); BVarChar(); Unicode(UShort()); }
                        var data = Plp();
                        p.Value = data == null ? null : Encoding.Unicode.GetString(data);
                        return p;
                    }
                default:
                    // Types outside this switch, such as sql_variant or table-valued parameters,
                    // raise NotSupportedException, whereas SQL Server accepts them.
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in");
            }
        }

        DateTime ReadDateTime(int len)
        {
            if (len == 4) { int days = UShort(); int mins = UShort(); return Basis.AddDays(days).AddMinutes(mins); }
            int d = Int(); uint t = UInt();
            return Basis.AddDays(d).AddTicks((long)Math.Round(t * (double)TimeSpan.TicksPerSecond / 300.0));
        }

        decimal ReadMoney(int len)
        {
            long v;
            if (len == 4) v = Int();
            else { long hi = (uint)Int(); long lo = UInt(); v = (hi << 32) | lo; }
            return v / 10000m;
        }
    }
}
