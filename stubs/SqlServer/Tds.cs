// SQL Server stand-in, part 2: the TDS data types. Reads the TYPE_INFO and values of RPC parameters that
// System.Data.SqlClient sends, writes result columns and output parameters back in SQL Server's types, and
// maps MariaDB result columns (MySqlConnector's MySqlDbType) to those types.
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    /// <summary>TDS TYPE_INFO of a column or parameter.</summary>
    class TypeInfo
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, GuidN = 0x24,
            DecimalN = 0x6A, NumericN = 0x6C, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A,
            BigVarBin = 0xA5, BigBinary = 0xAD, BigVarChar = 0xA7, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
            Image = 0x22, Text = 0x23, NText = 0x63, Xml = 0xF1;

        // SQL_Latin1_General_CP1_CI_AS: the collation the login announces; varchar is code page 1252.
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Encoding Latin1 = Encoding.GetEncoding(1252);
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        public byte Type;
        public int Length;          // the max length in bytes; 0xFFFF marks a MAX (PLP) type
        public byte Precision, Scale;
        public byte[] Collation;

        bool IsByteLen => Type == IntN || Type == BitN || Type == FltN || Type == MoneyN || Type == DateTimeN
            || Type == GuidN || Type == DecimalN || Type == NumericN;
        bool IsShortLen => Type == BigVarBin || Type == BigBinary || IsChar;
        bool IsChar => Type == BigVarChar || Type == BigChar || Type == NVarChar || Type == NChar;
        bool IsLongLen => Type == Image || Type == Text || Type == NText;
        bool IsScaled => Type == TimeN || Type == DateTime2N;
        bool IsPlp => (IsShortLen && Length == 0xFFFF) || Type == Xml;
        /// <summary>
        /// The collation read with a value never selects the code page here, so varchar and text
        /// always decode as code page 1252. SQL Server uses the code page of the collation that was
        /// sent.
        /// </summary>
        Encoding CharEncoding => Type == NVarChar || Type == NChar || Type == NText || Type == Xml ? Encoding.Unicode : Latin1;

        public static TypeInfo Read(TdsReader r)
        {
            var t = new TypeInfo { Type = r.U8() };
            // Only the nullable and variable-length types in this class are parsed. Any other
            // TYPE_INFO, such as a fixed-length integer or sql_variant, throws
            // NotSupportedException here, whereas SQL Server accepts those types in RPC
            // parameters.
            if (t.IsByteLen) t.Length = r.U8();
            else if (t.IsShortLen) t.Length = r.U16();
            else if (t.IsLongLen) t.Length = r.I32();
            else if (t.IsScaled) t.Scale = r.U8();
            else if (t.Type == Xml) { if (r.U8() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); } }
            else if (t.Type != DateN) throw new NotSupportedException($"TDS type 0x{t.Type:X2} is not handled by the stand-in");
            if (t.Type == DecimalN || t.Type == NumericN) { t.Precision = r.U8(); t.Scale = r.U8(); }
            if (t.IsChar || t.Type == Text || t.Type == NText) t.Collation = r.Bytes(5);
            return t;
        }

        public void Write(BinaryWriter w)
        {
            w.Write(Type);
            if (IsByteLen) w.Write((byte)Length);
            else if (IsShortLen) w.Write((ushort)Length);
            else if (IsScaled) w.Write(Scale);
            else if (Type == Xml) w.Write((byte)0);
            else if (Type != DateN) throw new NotSupportedException($"TDS type 0x{Type:X2} is not written by the stand-in");
            if (Type == DecimalN || Type == NumericN) { w.Write(Precision); w.Write(Scale); }
            if (IsChar) w.Write(Collation ?? DefaultCollation);
        }

        /// <summary>Reads one value of this type (an RPC parameter); NULL comes back as DBNull.</summary>
        public object ReadValue(TdsReader r)
        {
            byte[] data;
            if (IsPlp) data = r.Plp();
            else if (IsShortLen) { int n = r.U16(); data = n == 0xFFFF ? null : r.Bytes(n); }
            else if (IsLongLen) { int n = r.I32(); data = n == -1 ? null : r.Bytes(n); }
            else { int n = r.U8(); data = n == 0 ? null : r.Bytes(n); }
            if (data == null) return DBNull.Value;
            var v = new TdsReader(data);
            switch (Type)
            {
                case IntN: return data.Length == 1 ? (object)v.U8() : data.Length == 2 ? (object)(short)v.U16() : data.Length == 4 ? (object)v.I32() : v.I64();
                case BitN: return data[0] != 0;
                case FltN: return data.Length == 4 ? (object)BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
                case MoneyN: return data.Length == 4 ? v.I32() / 10000m : (((long)v.I32() << 32) | v.U32()) / 10000m;
                case DateTimeN: return data.Length == 4 ? Base1900.AddDays(v.U16()).AddMinutes(v.U16())
                                                        : Base1900.AddDays(v.I32()).AddTicks(v.U32() * TimeSpan.TicksPerSecond / 300);
                case GuidN: return new Guid(data);
                case DecimalN: case NumericN:
                    bool positive = v.U8() == 1;
                    var ints = new int[4];
                    for (int i = 0; i < (data.Length - 1) / 4; i++) ints[i] = v.I32();
                    // SqlDecimal.Value throws OverflowException when the value exceeds
                    // System.Decimal's range of about 28 to 29 digits. SQL Server keeps decimal
                    // and numeric values of up to 38 digits.
                    return new SqlDecimal(Precision, Scale, positive, ints).Value;
                case DateN: return DateTime.MinValue.AddDays(Days(data, 0));
                case TimeN: return new TimeSpan(Ticks(data, data.Length));
                case DateTime2N: return DateTime.MinValue.AddDays(Days(data, data.Length - 3)).AddTicks(Ticks(data, data.Length - 3));
                case BigVarBin: case BigBinary: case Image: return data;
                default: return CharEncoding.GetString(data).TrimStart('\uFEFF');
            }
        }

        static int Days(byte[] d, int at) => d[at] | d[at + 1] << 8 | d[at + 2] << 16;

        long Ticks(byte[] d, int len)
        {
            long units = 0;
            for (int i = len - 1; i >= 0; i--) units = units << 8 | d[i];
            for (int s = Scale; s < 7; s++) units *= 10;
            return units;
        }

        /// <summary>Writes one value in this type (a ROW column or an output parameter); null or DBNull is NULL.</summary>
        public void WriteValue(BinaryWriter w, object value)
        {
            if (value == null || value is DBNull)
            {
                if (IsPlp) w.Write(ulong.MaxValue);
                else if (IsShortLen) w.Write((ushort)0xFFFF);
                else w.Write((byte)0);
                return;
            }
            byte[] data = Encode(value);
            if (IsPlp)
            {
                w.Write((ulong)data.Length);
                if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                w.Write(0);
            }
            else if (IsShortLen) { w.Write((ushort)data.Length); w.Write(data); }
            else { w.Write((byte)data.Length); w.Write(data); }
        }

        byte[] Encode(object value)
        {
            switch (Type)
            {
                case IntN:
                    long n = value is bool b ? (b ? 1 : 0) : value is ulong u ? (long)u : Convert.ToInt64(value);
                    // tinyint is unsigned in SQL Server; a signed MariaDB TINYINT keeps its low byte
                    return Length == 1 ? new[] { unchecked((byte)n) } : Length == 2 ? BitConverter.GetBytes((short)n)
                         : Length == 4 ? BitConverter.GetBytes((int)n) : BitConverter.GetBytes(n);
                case BitN: return new[] { (byte)(Convert.ToInt64(value is bool bit ? (bit ? 1 : 0) : value) != 0 ? 1 : 0) };
                case FltN: return Length == 4 ? BitConverter.GetBytes(Convert.ToSingle(value)) : BitConverter.GetBytes(Convert.ToDouble(value));
                case MoneyN:
                    long money = (long)Math.Round(Convert.ToDecimal(value) * 10000m);
                    return Length == 4 ? BitConverter.GetBytes((int)money) : Concat(BitConverter.GetBytes((int)(money >> 32)), BitConverter.GetBytes((uint)money));
                case DateTimeN:
                    DateTime dt = Convert.ToDateTime(value);
                    if (Length == 4) return Concat(BitConverter.GetBytes((ushort)(dt.Date - Base1900).Days), BitConverter.GetBytes((ushort)dt.TimeOfDay.TotalMinutes));
                    int days = (dt.Date - Base1900).Days;
                    long t300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (t300 >= 300L * 86400) { days++; t300 = 0; }
                    return Concat(BitConverter.GetBytes(days), BitConverter.GetBytes((uint)t300));
                case GuidN: return (value is Guid g ? g : value is byte[] gb ? new Guid(gb) : Guid.Parse(value.ToString())).ToByteArray();
                case DecimalN: case NumericN:
                    var sd = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(value)), Precision, Scale);
                    var bytes = new byte[Length];
                    bytes[0] = (byte)(sd.IsPositive ? 1 : 0);
                    for (int i = 0; i < 4 && 1 + 4 * i < Length; i++) BitConverter.GetBytes(sd.Data[i]).CopyTo(bytes, 1 + 4 * i);
                    return bytes;
                case DateN: return Days3((Convert.ToDateTime(value).Date - DateTime.MinValue).Days);
                case TimeN: return TimeBytes(value is TimeSpan ts ? ts.Ticks : Convert.ToDateTime(value).TimeOfDay.Ticks);
                case DateTime2N:
                    DateTime d2 = Convert.ToDateTime(value);
                    return Concat(TimeBytes(d2.TimeOfDay.Ticks), Days3((d2.Date - DateTime.MinValue).Days));
                case BigVarBin: case BigBinary: case Image:
                    return value is byte[] raw ? raw : value is Guid rg ? rg.ToByteArray() : Encoding.UTF8.GetBytes(Convert.ToString(value));
                default:
                    return CharEncoding.GetBytes(value is byte[] text ? Encoding.UTF8.GetString(text) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        byte[] TimeBytes(long ticks)
        {
            for (int s = Scale; s < 7; s++) ticks /= 10;
            var all = BitConverter.GetBytes(ticks);
            var part = new byte[Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5];
            Array.Copy(all, part, part.Length);
            return part;
        }

        static byte[] Days3(int days) => new[] { (byte)days, (byte)(days >> 8), (byte)(days >> 16) };

        static byte[] Concat(byte[] a, byte[] b)
        {
            var all = new byte[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        /// <summary>The SQL Server type a MariaDB result column comes back as.</summary>
        public static TypeInfo ForColumn(MySqlDbType type, long size, int precision, int scale)
        {
            switch (type)
            {
                case MySqlDbType.Bool: return new TypeInfo { Type = BitN, Length = 1 };
                case MySqlDbType.Bit: return size == 1 ? new TypeInfo { Type = BitN, Length = 1 } : new TypeInfo { Type = IntN, Length = 8 };
                case MySqlDbType.Byte: case MySqlDbType.UByte: return new TypeInfo { Type = IntN, Length = 1 };
                case MySqlDbType.Int16: return new TypeInfo { Type = IntN, Length = 2 };
                case MySqlDbType.UInt16: case MySqlDbType.Int24: case MySqlDbType.UInt24: case MySqlDbType.Int32: case MySqlDbType.Year:
                    return new TypeInfo { Type = IntN, Length = 4 };
                case MySqlDbType.UInt32: case MySqlDbType.Int64: case MySqlDbType.UInt64: return new TypeInfo { Type = IntN, Length = 8 };
                case MySqlDbType.Decimal: case MySqlDbType.NewDecimal:
                    byte p = (byte)Math.Min(Math.Max(precision, 1), 38);
                    return new TypeInfo { Type = DecimalN, Length = 17, Precision = p, Scale = (byte)Math.Min(scale, p) };
                case MySqlDbType.Float: return new TypeInfo { Type = FltN, Length = 4 };
                case MySqlDbType.Double: return new TypeInfo { Type = FltN, Length = 8 };
                case MySqlDbType.DateTime: case MySqlDbType.Timestamp: case MySqlDbType.Date: case MySqlDbType.Newdate:
                    return new TypeInfo { Type = DateTimeN, Length = 8 };
                case MySqlDbType.Time: return new TypeInfo { Type = TimeN, Scale = 7 };
                case MySqlDbType.Guid: return new TypeInfo { Type = GuidN, Length = 16 };
                case MySqlDbType.Binary: case MySqlDbType.VarBinary: case MySqlDbType.TinyBlob: case MySqlDbType.Blob:
                case MySqlDbType.MediumBlob: case MySqlDbType.LongBlob: case MySqlDbType.Geometry:
                    return new TypeInfo { Type = BigVarBin, Length = size > 0 && size <= 8000 ? (int)size : 0xFFFF };
                default:
                    return new TypeInfo { Type = NVarChar, Length = size > 0 && size <= 4000 ? (int)size * 2 : 0xFFFF, Collation = DefaultCollation };
            }
        }
    }

    /// <summary>Little-endian reader over one TDS message.</summary>
    class TdsReader
    {
        readonly byte[] _b;
        public int Pos;

        public TdsReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }

        public bool AtEnd => Pos >= _b.Length;
        public int Remaining() => _b.Length - Pos;
        public byte Peek() => _b[Pos];
        public byte U8() => _b[Pos++];
        public ushort U16() { Pos += 2; return BitConverter.ToUInt16(_b, Pos - 2); }
        public int I32() { Pos += 4; return BitConverter.ToInt32(_b, Pos - 4); }
        public uint U32() { Pos += 4; return BitConverter.ToUInt32(_b, Pos - 4); }
        public long I64() { Pos += 8; return BitConverter.ToInt64(_b, Pos - 8); }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(_b, Pos, r, 0, n); Pos += n; return r; }
        public string Chars(int n) => Encoding.Unicode.GetString(Bytes(2 * n));
        public string BVarChar() => Chars(U8());
        public string UsVarChar() => Chars(U16());

        /// <summary>A PLP value: total length (all ones for NULL), then chunks up to a zero-length one.</summary>
        public byte[] Plp()
        {
            if ((ulong)I64() == ulong.MaxValue) return null;
            var all = new MemoryStream();
            for (int n = I32(); n > 0; n = I32()) all.Write(Bytes(n), 0, n);
            return all.ToArray();
        }

        /// <summary>Skips ALL_HEADERS (transaction descriptor, request count) at the start of a request.</summary>
        public void SkipAllHeaders() => Pos += BitConverter.ToInt32(_b, Pos);
    }
}
