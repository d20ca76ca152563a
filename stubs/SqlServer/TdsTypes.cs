// Stand-in for SQL Server: TDS data types. TdsReader reads a request and its RPC parameters (the types SqlClient
// sends for the project's parameters: int, bigint, smallint, tinyint, bit, float, decimal/numeric, money, datetime,
// char, varchar, nchar, nvarchar (also max, PLP), ntext); ColumnType announces a result column (or an
// output parameter) and writes its values, typed from the values SQLite gives and, where none, the declared type.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TdsReader
    {
        /// <summary>
        /// ANSI text is always decoded with code page 936, whatever collation the parameter
        /// carries; SQL Server decodes it by the parameter's collation.
        /// </summary>
        static readonly Encoding Ansi = Encoding.GetEncoding(936);
        readonly byte[] _b;
        int _pos;

        public TdsReader(byte[] body) { _b = body; }

        public bool End => _pos >= _b.Length;
        public byte Byte() => _b[_pos++];
        public int UShort() { _pos += 2; return BitConverter.ToUInt16(_b, _pos - 2); }
        public int Int() { _pos += 4; return BitConverter.ToInt32(_b, _pos - 4); }
        public long Long() { _pos += 8; return BitConverter.ToInt64(_b, _pos - 8); }
        public string Chars(int count) => Encoding.Unicode.GetString(Bytes(count * 2));

        byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            Buffer.BlockCopy(_b, _pos, bytes, 0, count);
            _pos += count;
            return bytes;
        }

        /// <summary>ALL_HEADERS (transaction descriptor, notifications): the stand-in keeps one transaction a session.</summary>
        public void SkipAllHeaders() => _pos += BitConverter.ToInt32(_b, _pos);

        public SqlParameter Parameter()
        {
            var name = Chars(Byte());
            var status = Byte();
            var type = Byte();
            var p = new SqlParameter { ParameterName = name, Direction = (status & 1) != 0 ? ParameterDirection.InputOutput : ParameterDirection.Input };
            switch (type)
            {
                case 0x26:   // INTN
                    {
                        int size = Byte();
                        p.SqlDbType = size == 1 ? SqlDbType.TinyInt : size == 2 ? SqlDbType.SmallInt : size == 4 ? SqlDbType.Int : SqlDbType.BigInt;
                        int length = Byte();
                        p.Value = length == 0 ? DBNull.Value : length == 1 ? Byte() : length == 2 ? (short)UShort() : length == 4 ? Int() : (object)Long();
                        break;
                    }
                case 0x68:   // BITN
                    Byte();
                    p.SqlDbType = SqlDbType.Bit;
                    p.Value = Byte() == 0 ? DBNull.Value : (object)(Byte() != 0);
                    break;
                case 0x6D:   // FLTN
                    {
                        Byte();
                        p.SqlDbType = SqlDbType.Float;
                        int length = Byte();
                        p.Value = length == 0 ? DBNull.Value : length == 4 ? BitConverter.ToSingle(Bytes(4), 0) : (object)BitConverter.ToDouble(Bytes(8), 0);
                        break;
                    }
                case 0x6A:   // DECIMALN
                case 0x6C:   // NUMERICN
                    {
                        Byte();
                        p.SqlDbType = SqlDbType.Decimal;
                        p.Precision = Byte();
                        p.Scale = Byte();
                        int length = Byte();
                        if (length == 0) { p.Value = DBNull.Value; break; }
                        bool negative = Byte() == 0;
                        var digits = new byte[16];
                        Buffer.BlockCopy(Bytes(length - 1), 0, digits, 0, length - 1);
                        p.Value = new decimal(BitConverter.ToInt32(digits, 0), BitConverter.ToInt32(digits, 4), BitConverter.ToInt32(digits, 8), negative, p.Scale);
                        break;
                    }
                case 0x6E:   // MONEYN
                    {
                        Byte();
                        p.SqlDbType = SqlDbType.Money;
                        int length = Byte();
                        if (length == 0) p.Value = DBNull.Value;
                        else if (length == 4) p.Value = Int() / 10000m;
                        else { long high = Int(); long low = (uint)Int(); p.Value = ((high << 32) | low) / 10000m; }
                        break;
                    }
                case 0x6F:   // DATETIMN
                    {
                        Byte();
                        p.SqlDbType = SqlDbType.DateTime;
                        int length = Byte();
                        var epoch = new DateTime(1900, 1, 1);
                        if (length == 0) p.Value = DBNull.Value;
                        else if (length == 4) p.Value = epoch.AddDays(UShort()).AddMinutes(UShort());
                        else p.Value = epoch.AddDays(Int()).AddMilliseconds(Math.Round((uint)Int() * 10 / 3.0));
                        break;
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:   // varchar, char, nvarchar, nchar
                    {
                        int max = UShort();
                        Bytes(5);   // collation: the one the server announced
                        bool wide = type == 0xE7 || type == 0xEF;
                        p.SqlDbType = type == 0xA7 ? SqlDbType.VarChar : type == 0xAF ? SqlDbType.Char : wide ? SqlDbType.NVarChar : SqlDbType.NChar;
                        byte[] data;
                        if (max == 0xFFFF) data = Plp();
                        else { int length = UShort(); data = length == 0xFFFF ? null : Bytes(length); }
                        p.Value = data == null ? DBNull.Value : (object)(wide ? Encoding.Unicode : Ansi).GetString(data);
                        break;
                    }
                case 0x63:   // ntext
                    {
                        Int();
                        Bytes(5);
                        p.SqlDbType = SqlDbType.NText;
                        int length = Int();
                        p.Value = length == -1 ? DBNull.Value : (object)Encoding.Unicode.GetString(Bytes(length));
                        break;
                    }
                default:
                    // Only the types handled above are accepted. Others that SqlClient can send,
                    // such as uniqueidentifier, varbinary, date or datetime2, end the call with
                    // 8016, though SQL Server accepts them.
                    throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter \"" + name + "\": Data type 0x" + type.ToString("X2") + " is unknown.");
            }
            if ((status & 2) != 0) p.Value = null;   // sent as "default value": a SqlParameter whose Value is null
            return p;
        }

        /// <summary>A partially length-prefixed value (max types): total length, then chunks up to a zero-length one.</summary>
        byte[] Plp()
        {
            if (Long() == -1) return null;
            var data = new MemoryStream();
            for (int length = Int(); length != 0; length = Int()) data.Write(Bytes(length), 0, length);
            return data.ToArray();
        }
    }

    internal sealed class ColumnType
    {
        enum Kind { Bit, Int, Float, Decimal, DateTime, Text }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        // Chinese_PRC_CI_AS: LCID 0x0804 (code page 936), case, kana and width insensitive
        internal static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        Kind _kind;
        int _size;
        byte _scale;
        bool _max;

        /// <summary>The type for a column holding values, declared in SQLite as declared (may be empty).</summary>
        public static ColumnType Of(string declared, IEnumerable<object> values)
        {
            // A result column's type comes from the values in this result, and from the declared
            // type only when every value is null. The same column may therefore be announced with
            // different types from query to query, unlike SQL Server, where the schema fixes them.
            ColumnType type = null;
            foreach (var v in values)
            {
                if (v == null || v is DBNull) continue;
                var one = ForValue(v);
                if (type == null) type = one;
                else type.Widen(one);
            }
            return type ?? ForDeclared((declared ?? string.Empty).ToLowerInvariant());
        }

        static ColumnType ForValue(object v)
        {
            switch (v)
            {
                case bool _: return new ColumnType { _kind = Kind.Bit, _size = 1 };
                case byte _: return new ColumnType { _kind = Kind.Int, _size = 1 };
                case short _: return new ColumnType { _kind = Kind.Int, _size = 2 };
                case int _: return new ColumnType { _kind = Kind.Int, _size = 4 };
                case long _: return new ColumnType { _kind = Kind.Int, _size = 8 };
                // A float value is announced as an 8-byte float, while SQL Server sends a real
                // column as 4 bytes.
                case double _: case float _: return new ColumnType { _kind = Kind.Float, _size = 8 };
                case decimal d: return new ColumnType { _kind = Kind.Decimal, _size = 17, _scale = (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF) };
                case DateTime _: return new ColumnType { _kind = Kind.DateTime, _size = 8 };
                default: return new ColumnType { _kind = Kind.Text, _max = Convert.ToString(v, Inv).Length > 4000 };
            }
        }

        static ColumnType ForDeclared(string d)
        {
            if (d.Contains("int"))
                return new ColumnType { _kind = Kind.Int, _size = d.StartsWith("bigint") ? 8 : d.StartsWith("smallint") ? 2 : d.StartsWith("tinyint") ? 1 : 4 };
            if (d.StartsWith("bit")) return new ColumnType { _kind = Kind.Bit, _size = 1 };
            // Money columns come back as decimal, not as SQL Server's money type.
            if (d.StartsWith("numeric") || d.StartsWith("decimal") || d.Contains("money"))
            {
                var parts = d.Split('(', ',', ')');
                return new ColumnType { _kind = Kind.Decimal, _size = 17, _scale = parts.Length > 2 ? byte.Parse(parts[2].Trim(), Inv) : d.Contains("money") ? (byte)4 : (byte)0 };
            }
            if (d.Contains("float") || d.Contains("real") || d.Contains("double")) return new ColumnType { _kind = Kind.Float, _size = 8 };
            if (d.Contains("date") || d.Contains("time")) return new ColumnType { _kind = Kind.DateTime, _size = 8 };
            return new ColumnType { _kind = Kind.Text };
        }

        void Widen(ColumnType other)
        {
            _max |= other._max;
            if (other._kind == _kind)
            {
                _size = Math.Max(_size, other._size);
                _scale = Math.Max(_scale, other._scale);
                return;
            }
            bool numeric = _kind <= Kind.Decimal && other._kind <= Kind.Decimal;
            if (!numeric) { _kind = Kind.Text; return; }
            if (other._kind > _kind) { _kind = other._kind; _size = other._size; }
            _scale = Math.Max(_scale, other._scale);
            if (_kind == Kind.Int) _size = Math.Max(_size, other._size);
        }

        public void WriteTypeInfo(Stream s)
        {
            switch (_kind)
            {
                case Kind.Bit: s.WriteByte(0x68); s.WriteByte(1); break;
                case Kind.Int: s.WriteByte(0x26); s.WriteByte((byte)_size); break;
                case Kind.Float: s.WriteByte(0x6D); s.WriteByte(8); break;
                // Decimals are always announced with precision 38, not the column's declared
                // precision as in SQL Server.
                case Kind.Decimal: s.WriteByte(0x6A); s.WriteByte(17); s.WriteByte(38); s.WriteByte(_scale); break;
                case Kind.DateTime: s.WriteByte(0x6F); s.WriteByte(8); break;
                default:
                    // Every text column, char and varchar included, is announced as nvarchar in
                    // this one collation, while SQL Server keeps each column's own type and
                    // collation.
                    s.WriteByte(0xE7);
                    Write(s, _max ? (ushort)0xFFFF : (ushort)8000);
                    s.Write(Collation, 0, Collation.Length);
                    break;
            }
        }

        public void WriteValue(Stream s, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (isNull && _kind == Kind.Text)
            {
                if (_max) Write(s, BitConverter.GetBytes(-1L));
                else Write(s, (ushort)0xFFFF);
                return;
            }
            if (isNull) { s.WriteByte(0); return; }
            switch (_kind)
            {
                case Kind.Bit:
                    s.WriteByte(1);
                    s.WriteByte(Convert.ToBoolean(v, Inv) ? (byte)1 : (byte)0);
                    break;
                case Kind.Int:
                    s.WriteByte((byte)_size);
                    Write(s, BitConverter.GetBytes(Convert.ToInt64(v, Inv)), _size);
                    break;
                case Kind.Float:
                    s.WriteByte(8);
                    Write(s, BitConverter.GetBytes(Convert.ToDouble(v, Inv)));
                    break;
                case Kind.Decimal:
                    {
                        var d = Convert.ToDecimal(v, Inv);
                        var scaled = decimal.Truncate(decimal.Round(Math.Abs(d) * Pow10(_scale), MidpointRounding.AwayFromZero));
                        var bits = decimal.GetBits(scaled);
                        s.WriteByte(17);
                        s.WriteByte(d < 0 ? (byte)0 : (byte)1);
                        for (int i = 0; i < 3; i++) Write(s, BitConverter.GetBytes(bits[i]));
                        Write(s, new byte[4]);
                        break;
                    }
                case Kind.DateTime:
                    {
                        var d = v is DateTime dt ? dt : TSqlFunctions.TryDate(v, out var parsed) ? parsed
                            : throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
                        var epoch = new DateTime(1900, 1, 1);
                        int days = (d.Date - epoch).Days;
                        long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        s.WriteByte(8);
                        Write(s, BitConverter.GetBytes(days));
                        Write(s, BitConverter.GetBytes((uint)ticks));
                        break;
                    }
                default:
                    {
                        var data = Encoding.Unicode.GetBytes(Text(v));
                        if (!_max)
                        {
                            Write(s, (ushort)data.Length);
                            Write(s, data);
                            break;
                        }
                        Write(s, BitConverter.GetBytes((long)data.Length));
                        if (data.Length > 0)
                        {
                            Write(s, BitConverter.GetBytes(data.Length));
                            Write(s, data);
                        }
                        Write(s, BitConverter.GetBytes(0));
                        break;
                    }
            }
        }

        static string Text(object v)
        {
            if (v is DateTime d) return TSqlFunctions.FormatDate(d);
            if (v is double dbl) return dbl.ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }

        static decimal Pow10(int n)
        {
            decimal p = 1;
            for (int i = 0; i < n; i++) p *= 10;
            return p;
        }

        static void Write(Stream s, ushort v) { s.WriteByte((byte)v); s.WriteByte((byte)(v >> 8)); }
        static void Write(Stream s, byte[] b) => s.Write(b, 0, b.Length);
        static void Write(Stream s, byte[] b, int count) => s.Write(b, 0, count);
    }
}
