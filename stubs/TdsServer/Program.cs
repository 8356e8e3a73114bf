// Stand-in for SQL Server, so that the program runs where none can be had. It speaks the part of
// TDS 7.4 that System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC
// calls of sp_executesql and of stored procedures) on 127.0.0.1, and runs every request on
// PostgreSQL through Npgsql. Parameters reach PostgreSQL as untyped text, so it infers their types
// as SQL Server converts its own; a PostgreSQL error goes back to the client as an error token.
// Usage: TdsServer [port] [PostgreSQL connection string]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
string pg = args.Length > 1 ? args[1] : "Host=localhost;Database=torberex;Username=torberex;Password=torberex";
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"TdsServer listening on 127.0.0.1:{port}");
while (true)
{
	var client = listener.AcceptTcpClient();
	_ = Task.Run(() => new Session(client, pg).Run());
}

/// <summary>One client connection and the PostgreSQL connection it works on.</summary>
class Session(TcpClient client, string pg)
{
	const int PacketSize = 4096;
	const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
	const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	readonly NetworkStream net = client.GetStream();
	NpgsqlConnection db;
	byte packetId;

	public void Run()
	{
		try
		{
			using (client)
				while (Receive() is var (type, message) && message != null)
				{
					var r = new Reader(message);
					var w = new Writer();
					switch (type)
					{
						case 0x12: Prelogin(w); break;
						case 0x10: Login(w); break;
						case 0x01: r.SkipHeaders(); Execute(w, r.Utf16(r.Remaining / 2), [], false); break;
						case 0x03: Rpc(r, w); break;
						// An attention is only acknowledged here, and nothing is cancelled,
						// because each request is answered before the next message is read. SQL
						// Server, unlike this stub, stops the running request.
						case 0x06: w.Done(Done, DoneAttention, 0, 0); break;
						default: throw new InvalidDataException($"packet type {type:X2}");
					}
					Send(w.ToArray());
				}
		}
		catch (Exception e) when (e is IOException or InvalidDataException or SocketException)
		{
			Console.Error.WriteLine(e.Message);
		}
		finally
		{
			db?.Dispose();
		}
	}

	/// <summary>Reads one message, which may span several packets; null when the client has gone.</summary>
	(byte, byte[]) Receive()
	{
		var message = new MemoryStream();
		var header = new byte[8];
		while (true)
		{
			if (!Fill(header))
				return (0, null);
			var body = new byte[(header[2] << 8 | header[3]) - 8];
			if (!Fill(body))
				return (0, null);
			message.Write(body);
			if ((header[1] & 0x01) != 0)
				return (header[0], message.ToArray());
		}
	}

	bool Fill(byte[] buffer)
	{
		for (int n = 0, read; n < buffer.Length; n += read)
			if ((read = net.Read(buffer, n, buffer.Length - n)) == 0)
				return false;
		return true;
	}

	/// <summary>Sends a reply as tabular-result packets of the packet size announced at login.</summary>
	void Send(byte[] data)
	{
		int offset = 0;
		do
		{
			int n = Math.Min(PacketSize - 8, data.Length - offset);
			bool last = offset + n == data.Length;
			net.Write([0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0]);
			net.Write(data, offset, n);
			offset += n;
		} while (offset < data.Length);
	}

	/// <summary>Answers with version 15.0, no encryption, the default instance and no MARS.</summary>
	static void Prelogin(Writer w)
	{
		byte[][] options = [[0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00], [0x02], [0x00], [0x00]];
		byte[] tokens = [0, 1, 2, 4];
		int offset = options.Length * 5 + 1;
		for (int i = 0; i < options.Length; offset += options[i].Length, i++)
			w.Bytes([tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length]);
		w.Byte(0xFF);
		foreach (var o in options)
			w.Bytes(o);
	}

	/// <summary>Any login is taken; it opens the PostgreSQL connection the session works on.</summary>
	void Login(Writer w)
	{
		try
		{
			db = new NpgsqlConnection(pg);
			db.Open();
		}
		catch (Exception e) when (e is NpgsqlException or ArgumentException)
		{
			w.Error(18456, "Login failed: " + e.Message);
			w.Done(Done, DoneError, 0, 0);
			return;
		}
		w.Token(0xAD, t =>
		{
			t.Bytes([0x01, 0x74, 0x00, 0x00, 0x04]);
			t.BVarChar("TdsServer");
			t.Bytes([15, 0, 0x07, 0xD0]);
		});
		// The LOGIN7 body is never read. The database reported is the PostgreSQL one, and the
		// packet size is fixed at 4096 whatever the client asked for. SQL Server, unlike this
		// stub, uses the requested database and packet size.
		w.EnvChange(1, w2 => w2.BVarChar(db.Database), w2 => w2.BVarChar(""));
		w.EnvChange(7, w2 => { w2.Byte((byte)Collation.Length); w2.Bytes(Collation); }, w2 => w2.Byte(0));
		w.EnvChange(4, w2 => w2.BVarChar(PacketSize.ToString()), w2 => w2.BVarChar(PacketSize.ToString()));
		w.Done(Done, 0, 0, 0);
	}

	/// <summary>sp_executesql runs its statement with the parameters after the declarations; any other
	/// name is a procedure, called with its parameters in the order sent.</summary>
	void Rpc(Reader r, Writer w)
	{
		r.SkipHeaders();
		int length = r.UShort();
		string proc = length != 0xFFFF ? r.Utf16(length) : r.UShort() == 10 ? "sp_executesql" : throw new InvalidDataException("procedure id");
		r.UShort();
		var ps = new List<(string Name, object Value)>();
		while (r.Remaining > 0)
		{
			string name = r.Utf16(r.Byte());
			r.Byte();
			ps.Add((name, r.Value()));
		}
		if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			Execute(w, (string)ps[0].Value, ps.Skip(2).ToList(), true);
		else
			Execute(w, $"call {proc}({string.Join(",", ps.Select(p => p.Name))})", ps, true);
	}

	void Execute(Writer w, string sql, List<(string Name, object Value)> ps, bool rpc)
	{
		byte done = rpc ? DoneInProc : Done;
		try
		{
			using var cmd = new NpgsqlCommand(sql, db);
			foreach (var (name, value) in ps)
				cmd.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = Text(value) });
			using var rd = cmd.ExecuteReader();
			do
			{
				if (rd.FieldCount == 0)
					continue;
				var rows = new List<object[]>();
				while (rd.Read())
				{
					var row = new object[rd.FieldCount];
					rd.GetValues(row);
					rows.Add(row);
				}
				var columns = Enumerable.Range(0, rd.FieldCount).Select(i => new Column(rd.GetName(i), rd.GetFieldType(i), rows, i)).ToList();
				w.Byte(0x81);
				w.UShort((ushort)columns.Count);
				foreach (var c in columns)
					c.WriteMetadata(w);
				foreach (var row in rows)
				{
					w.Byte(0xD1);
					for (int i = 0; i < columns.Count; i++)
						columns[i].WriteValue(w, row[i]);
				}
				w.Done(done, DoneMore | DoneCount, 0xC1, rows.Count);
			} while (rd.NextResult());
			rd.Close();
			if (rpc)
			{
				w.Byte(0x79);
				w.Int(0);
			}
			w.Done(rpc ? DoneProc : Done, (ushort)(rd.RecordsAffected >= 0 ? DoneCount : 0), 0, Math.Max(rd.RecordsAffected, 0));
		}
		catch (Exception e) when (e is NpgsqlException or InvalidOperationException or FormatException or InvalidCastException or OverflowException)
		{
			// Every failure goes out as error 50000 with state 1 and class 16. SQL Server, unlike
			// this stub, sends the number and severity of the actual error.
			w.Error(50000, e is PostgresException p ? p.MessageText : e.Message);
			w.Done(rpc ? DoneProc : Done, DoneError, 0, 0);
		}
	}

	/// <summary>A parameter's value as the text PostgreSQL reads for an untyped parameter.</summary>
	static object Text(object value) => value switch
	{
		null => DBNull.Value,
		DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
		bool b => b ? "true" : "false",
		IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
		_ => value.ToString(),
	};
}

/// <summary>A result column: its TDS type follows the .NET type that Npgsql reads.</summary>
class Column
{
	readonly string name;
	readonly byte type, length, scale;

	/// <summary>
	/// Any other .NET type, such as Guid or a byte array, is sent as nvarchar(max) text. SQL
	/// Server, unlike this stub, sends each column in its own type.
	/// </summary>
	public Column(string name, Type clr, List<object[]> rows, int index)
	{
		this.name = name;
		(type, length) = clr == typeof(int) ? ((byte)0x26, (byte)4) : clr == typeof(long) ? ((byte)0x26, (byte)8)
			: clr == typeof(short) ? ((byte)0x26, (byte)2) : clr == typeof(bool) ? ((byte)0x68, (byte)1)
			: clr == typeof(double) ? ((byte)0x6D, (byte)8) : clr == typeof(float) ? ((byte)0x6D, (byte)4)
			: clr == typeof(decimal) ? ((byte)0x6C, (byte)17) : clr == typeof(DateTime) || clr == typeof(DateOnly) ? ((byte)0x6F, (byte)8)
			: ((byte)0xE7, (byte)0);
		if (type == 0x6C)
			scale = rows.Select(r => r[index]).OfType<decimal>().Select(d => d.Scale).DefaultIfEmpty((byte)0).Max();
	}

	public void WriteMetadata(Writer w)
	{
		w.Int(0);
		w.UShort(0x0001);
		w.Byte(type);
		if (type == 0xE7)
		{
			w.UShort(0xFFFF);
			w.Bytes(Session.Collation);
		}
		else
			w.Byte(length);
		if (type == 0x6C)
			w.Bytes([38, scale]);
		w.BVarChar(name);
	}

	public void WriteValue(Writer w, object value)
	{
		if (type == 0xE7)
		{
			if (value is DBNull)
			{
				w.Long(-1);
				return;
			}
			var data = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
			w.Long(data.Length);
			if (data.Length > 0)
			{
				w.Int(data.Length);
				w.Bytes(data);
			}
			w.Int(0);
			return;
		}
		if (value is DBNull)
		{
			w.Byte(0);
			return;
		}
		w.Byte(length);
		if (value is DateOnly day)
			value = day.ToDateTime(TimeOnly.MinValue);
		switch (value)
		{
			case decimal d:
				var magnitude = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scale)).ToByteArray();
				w.Byte((byte)(d < 0 ? 0 : 1));
				w.Bytes(magnitude);
				w.Bytes(new byte[16 - magnitude.Length]);
				break;
			case DateTime t:
				w.Int((t.Date - new DateTime(1900, 1, 1)).Days);
				w.Int((int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
				break;
			default:
				w.Bytes(length switch
				{
					1 => [(byte)(Convert.ToBoolean(value) ? 1 : 0)],
					2 => BitConverter.GetBytes((short)value),
					4 => type == 0x6D ? BitConverter.GetBytes((float)value) : BitConverter.GetBytes((int)value),
					_ => type == 0x6D ? BitConverter.GetBytes((double)value) : BitConverter.GetBytes((long)value),
				});
				break;
		}
	}
}

/// <summary>Reads a request's fields, little-endian.</summary>
class Reader(byte[] b)
{
	int p;
	public int Remaining => b.Length - p;
	public byte Byte() => b[p++];
	public int UShort() => Byte() | Byte() << 8;
	public byte[] Bytes(int n) => b[p..(p += n)];
	public string Utf16(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

	/// <summary>Skips ALL_HEADERS, whose first four bytes give its whole length.</summary>
	public void SkipHeaders() => p += BitConverter.ToInt32(b, p);

	/// <summary>A parameter's TYPE_INFO and value, for the types SqlClient sends.</summary>
	public object Value()
	{
		byte type = Byte();
		switch (type)
		{
			case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F:
			{
				Byte();
				int n = Byte();
				if (n == 0)
					return null;
				var v = Bytes(n);
				return type switch
				{
					0x26 => n switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) },
					0x68 => v[0] != 0,
					0x6D => n == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v),
					0x6E => (n == 4 ? BitConverter.ToInt32(v) : (long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m,
					_ => n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
						: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3)),
				};
			}
			case 0x6A or 0x6C:
			{
				Bytes(2);
				byte scale = Byte();
				int n = Byte();
				if (n == 0)
					return null;
				bool negative = Byte() == 0;
				var v = Bytes(n - 1).Concat(new byte[16]).ToArray();
				return new decimal(BitConverter.ToInt32(v), BitConverter.ToInt32(v, 4), BitConverter.ToInt32(v, 8), negative, scale);
			}
			case 0xE7:
			{
				int max = UShort();
				Bytes(5);
				if (max != 0xFFFF)
				{
					int n = UShort();
					return n == 0xFFFF ? null : Utf16(n / 2);
				}
				long total = BitConverter.ToInt64(Bytes(8));
				if (total == -1)
					return null;
				var s = new StringBuilder();
				for (int n; (n = BitConverter.ToInt32(Bytes(4))) > 0;)
					s.Append(Utf16(n / 2));
				return s.ToString();
			}
			default:
				throw new InvalidDataException($"parameter type {type:X2}");
		}
	}
}

/// <summary>Builds the tokens of a reply, little-endian.</summary>
class Writer
{
	readonly MemoryStream m = new();
	public byte[] ToArray() => m.ToArray();
	public void Byte(byte v) => m.WriteByte(v);
	public void Bytes(byte[] v) => m.Write(v);
	public void UShort(ushort v) => m.Write(BitConverter.GetBytes(v));
	public void Int(int v) => m.Write(BitConverter.GetBytes(v));
	public void Long(long v) => m.Write(BitConverter.GetBytes(v));

	public void BVarChar(string s)
	{
		Byte((byte)s.Length);
		Bytes(Encoding.Unicode.GetBytes(s));
	}

	/// <summary>A token whose body follows its two-byte length.</summary>
	public void Token(byte token, Action<Writer> body)
	{
		var t = new Writer();
		body(t);
		var data = t.ToArray();
		Byte(token);
		UShort((ushort)data.Length);
		Bytes(data);
	}

	public void EnvChange(byte type, Action<Writer> newValue, Action<Writer> oldValue) =>
		Token(0xE3, t => { t.Byte(type); newValue(t); oldValue(t); });

	public void Error(int number, string message) => Token(0xAA, t =>
	{
		t.Int(number);
		t.Bytes([1, 16]);
		t.UShort((ushort)message.Length);
		t.Bytes(Encoding.Unicode.GetBytes(message));
		t.BVarChar("TdsServer");
		t.BVarChar("");
		t.Int(1);
	});

	public void Done(byte token, ushort status, ushort command, long rows)
	{
		Byte(token);
		UShort(status);
		UShort(command);
		Long(rows);
	}
}
