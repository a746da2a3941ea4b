// Stand-in for SQL Server: listens on 127.0.0.1 (port from SQLSERVER_PORT, 14330 by default), speaks as much
// TDS 7.4 as Mono's SqlClient uses, hands each statement and its parameters to PostgreSQL (connection string from
// SQLSERVER_POSTGRES) and sends back what PostgreSQL returns. It is not SQL Server.
using System.Buffers.Binary;
using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330");
string postgres = Environment.GetEnvironmentVariable("SQLSERVER_POSTGRES") ?? "Host=localhost;Username=cmdb;Password=cmdb;Database=cmdb";
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	new Thread(() => new TdsSession(client, postgres).Serve()) { IsBackground = true }.Start();
}

// One client's connection, with its own PostgreSQL connection and transaction.
sealed class TdsSession(TcpClient client, string postgres)
{
	const int PacketSize = 4096;
	readonly NetworkStream stream = client.GetStream();
	NpgsqlConnection? pg;
	NpgsqlTransaction? transaction;
	long transactionId;

	public void Serve()
	{
		try
		{
			while (ReadMessage(out byte type, out byte[] body))
			{
				Reply reply = new Reply();
				switch (type)
				{
					case 0x12: PreLogin(reply); break;
					case 0x10: Login(body, reply); break;
					case 0x01: Batch(body, reply); break;
					case 0x03: Rpc(body, reply); break;
					case 0x0E: TransactionRequest(body, reply); break;
					// Unlike SQL Server, which also answers attention and other request types,
					// this stub ends the connection on any type not listed here.
					default: throw new NotSupportedException($"TDS packet type 0x{type:X2}");
				}
				Send(reply.ToArray());
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
		}
		finally
		{
			transaction?.Dispose();
			pg?.Dispose();
			client.Dispose();
		}
	}

	// A request: the payloads of its packets, up to the one whose status ends it.
	bool ReadMessage(out byte type, out byte[] body)
	{
		MemoryStream message = new MemoryStream();
		byte[] header = new byte[8];
		type = 0;
		body = [];
		do
		{
			if (stream.ReadAtLeast(header, 8, throwOnEndOfStream: false) < 8)
			{
				return false;
			}
			type = header[0];
			byte[] payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
			stream.ReadExactly(payload);
			message.Write(payload);
		} while ((header[1] & 0x01) == 0);
		body = message.ToArray();
		return true;
	}

	void Send(byte[] tokens)
	{
		byte packetId = 1;
		int offset = 0;
		do
		{
			int length = Math.Min(PacketSize - 8, tokens.Length - offset);
			byte[] packet = new byte[length + 8];
			packet[0] = 0x04;
			packet[1] = (byte)(offset + length == tokens.Length ? 0x01 : 0x00);
			BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
			packet[6] = packetId++;
			Array.Copy(tokens, offset, packet, 8, length);
			stream.Write(packet);
			offset += length;
		} while (offset < tokens.Length);
	}

	static void PreLogin(Reply reply)
	{
		// VERSION, ENCRYPTION (0x02: not supported), INSTOPT and MARS, each as token, offset and length; then their data.
		reply.Writer.Write(new byte[]
		{
			0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
			15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00
		});
	}

	void Login(byte[] body, Reply reply)
	{
		// Any credentials pass, but as in SQL Server a login needs a user name (its length is at offset 42).
		if (BitConverter.ToUInt16(body, 42) == 0)
		{
			reply.Error("Login failed for user ''.");
			return;
		}
		pg = new NpgsqlConnection(postgres);
		pg.Open();
		reply.EnvChange(7, Reply.Collation, []);
		string program = "SQL Server stand-in";
		BinaryWriter w = reply.Writer;
		w.Write((byte)0xAD);
		w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
		w.Write((byte)1);
		w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
		reply.BVarChar(program);
		w.Write(new byte[] { 15, 0, 0, 0 });
		reply.Done(0, 0);
	}

	void Batch(byte[] body, Reply reply)
	{
		int start = BitConverter.ToInt32(body, 0);
		Execute(Encoding.Unicode.GetString(body, start, body.Length - start), [], reply);
	}

	// sp_executesql: the statement, its declarations, then the parameters, all nvarchar.
	void Rpc(byte[] body, Reply reply)
	{
		int pos = BitConverter.ToInt32(body, 0);
		ushort nameLength = BitConverter.ToUInt16(body, pos);
		pos += 2 + (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2;
		List<(string Name, string? Value)> parameters = new List<(string, string?)>();
		while (pos < body.Length)
		{
			int nameChars = body[pos++];
			string name = Encoding.Unicode.GetString(body, pos, nameChars * 2);
			pos += nameChars * 2 + 1;
			byte type = body[pos++];
			if (type != 0xE7)
			{
				throw new NotSupportedException($"parameter type 0x{type:X2}");
			}
			ushort maxLength = BitConverter.ToUInt16(body, pos);
			pos += 2 + Reply.Collation.Length;
			parameters.Add((name, maxLength == 0xFFFF ? ReadPlp(body, ref pos) : ReadValue(body, ref pos)));
		}
		// The procedure name is never read, so every RPC runs as sp_executesql would, and the
		// declarations in the second parameter are dropped; SQL Server uses them to type the
		// parameters.
		Execute(parameters[0].Value!, parameters.Skip(2), reply);
	}

	static string? ReadValue(byte[] body, ref int pos)
	{
		ushort length = BitConverter.ToUInt16(body, pos);
		pos += 2;
		if (length == 0xFFFF)
		{
			return null;
		}
		pos += length;
		return Encoding.Unicode.GetString(body, pos - length, length);
	}

	static string? ReadPlp(byte[] body, ref int pos)
	{
		ulong total = BitConverter.ToUInt64(body, pos);
		pos += 8;
		if (total == ulong.MaxValue)
		{
			return null;
		}
		MemoryStream value = new MemoryStream();
		for (int chunk; (chunk = BitConverter.ToInt32(body, pos)) > 0; pos += chunk)
		{
			pos += 4;
			value.Write(body, pos, chunk);
		}
		pos += 4;
		return Encoding.Unicode.GetString(value.ToArray());
	}

	void Execute(string sql, IEnumerable<(string Name, string? Value)> parameters, Reply reply)
	{
		try
		{
			using NpgsqlCommand command = new NpgsqlCommand(sql, pg, transaction);
			foreach ((string name, string? value) in parameters)
			{
				// Every parameter goes to PostgreSQL as text and the statement goes unchanged, so
				// it must be valid for PostgreSQL rather than T-SQL.
				command.Parameters.Add(new NpgsqlParameter(name.TrimStart('@'), NpgsqlDbType.Text) { Value = (object?)value ?? DBNull.Value });
			}
			using NpgsqlDataReader reader = command.ExecuteReader();
			bool more;
			do
			{
				long rows = 0;
				if (reader.FieldCount > 0)
				{
					reply.ColumnMetadata(reader);
					for (; reader.Read(); rows++)
					{
						reply.Row(reader);
					}
				}
				else
				{
					rows = Math.Max(reader.RecordsAffected, 0);
				}
				more = reader.NextResult();
				reply.Done((ushort)(0x10 | (more ? 0x01 : 0x00)), rows);
			} while (more);
		}
		catch (DbException e)
		{
			reply.Error(e.Message);
		}
	}

	// Begin (5), commit (7) or roll back (8) this client's PostgreSQL transaction.
	void TransactionRequest(byte[] body, Reply reply)
	{
		int pos = BitConverter.ToInt32(body, 0);
		byte[] descriptor = BitConverter.GetBytes(transactionId);
		try
		{
			switch (BitConverter.ToUInt16(body, pos))
			{
				case 5:
					transaction = pg!.BeginTransaction();
					reply.EnvChange(8, BitConverter.GetBytes(++transactionId), []);
					break;
				case 7:
					transaction!.Commit();
					transaction = null;
					reply.EnvChange(9, [], descriptor);
					break;
				case 8:
					transaction!.Rollback();
					transaction = null;
					reply.EnvChange(10, [], descriptor);
					break;
				default:
					// Isolation level and transaction name are ignored, and any other request,
					// such as a savepoint, ends the connection, though SQL Server supports them.
					throw new NotSupportedException("transaction request " + BitConverter.ToUInt16(body, pos));
			}
			reply.Done(0, 0);
		}
		catch (DbException e)
		{
			reply.Error(e.Message);
		}
	}
}

// The tokens of one reply.
sealed class Reply
{
	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	readonly MemoryStream tokens = new MemoryStream();
	public BinaryWriter Writer { get; }

	public Reply()
	{
		Writer = new BinaryWriter(tokens, Encoding.Unicode);
	}

	public byte[] ToArray() => tokens.ToArray();

	public void BVarChar(string text)
	{
		Writer.Write((byte)text.Length);
		Writer.Write(Encoding.Unicode.GetBytes(text));
	}

	public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
	{
		Writer.Write((byte)0xE3);
		Writer.Write((ushort)(3 + newValue.Length + oldValue.Length));
		Writer.Write(type);
		Writer.Write((byte)newValue.Length);
		Writer.Write(newValue);
		Writer.Write((byte)oldValue.Length);
		Writer.Write(oldValue);
	}

	public void Done(ushort status, long rows)
	{
		Writer.Write((byte)0xFD);
		Writer.Write(status);
		Writer.Write((ushort)0);
		Writer.Write(rows);
	}

	// An error of class 16, which SqlClient throws as SqlException, then DONE with its error bit.
	public void Error(string message)
	{
		string server = "stand-in";
		Writer.Write((byte)0xAA);
		Writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
		Writer.Write(50000);
		Writer.Write((byte)1);
		Writer.Write((byte)16);
		Writer.Write((ushort)message.Length);
		Writer.Write(Encoding.Unicode.GetBytes(message));
		BVarChar(server);
		BVarChar("");
		Writer.Write(1);
		Done(0x02, 0);
	}

	// uniqueidentifier for uuid columns, nvarchar for the rest.
	public void ColumnMetadata(NpgsqlDataReader reader)
	{
		Writer.Write((byte)0x81);
		Writer.Write((ushort)reader.FieldCount);
		for (int i = 0; i < reader.FieldCount; i++)
		{
			Writer.Write(0u);
			Writer.Write((ushort)0x0001);
			if (reader.GetFieldType(i) == typeof(Guid))
			{
				Writer.Write(new byte[] { 0x24, 0x10 });
			}
			else
			{
				Writer.Write((byte)0xE7);
				// Columns of every other PostgreSQL type are reported as nvarchar, so numbers and
				// dates reach SqlClient as strings, not as their SQL Server types.
				Writer.Write((ushort)8000);
				Writer.Write(Collation);
			}
			BVarChar(reader.GetName(i));
		}
	}

	public void Row(NpgsqlDataReader reader)
	{
		Writer.Write((byte)0xD1);
		for (int i = 0; i < reader.FieldCount; i++)
		{
			bool isNull = reader.IsDBNull(i);
			if (reader.GetFieldType(i) == typeof(Guid))
			{
				Writer.Write((byte)(isNull ? 0 : 16));
				if (!isNull)
				{
					Writer.Write(reader.GetGuid(i).ToByteArray());
				}
			}
			else if (isNull)
			{
				Writer.Write((ushort)0xFFFF);
			}
			else
			{
				byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)!);
				Writer.Write((ushort)text.Length);
				Writer.Write(text);
			}
		}
	}
}
