// Runs GetUser against the SQL Server stand-in, which stubs/start-sqlserver starts.
namespace GetUser.Tests
{
	using System;
	using System.Data.SqlClient;
	using System.IO;
	using System.Linq;

	using GetUser.SqlQuery;
	using LogicBase.Components.Default.Security;
	using LogicBase.Core;
	using LogicBase.Core.Data;
	using LogicBase.Core.Data.DataTypes;
	using Xunit;

	/// <summary>
	/// Each test builds a GetUser, runs it against a fresh WorkflowData or a prepared one, and
	/// reads the result array from the workflow variable the component writes. The expected names
	/// and counts assume the database holds exactly two users whose names match "smi", so any rows
	/// a test adds must be rolled back.
	/// </summary>
	public class SearchTests
	{
		// Without credentials: the tests give them in the connection string or through a security token.
		private static readonly string Server = Environment.GetEnvironmentVariable("GETUSER_CONNECTION_STRING")
			?? "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330");
		/// <summary>
		/// The same text is also the key suffix under which the transaction test stores its own
		/// connection in ThreadDataHolder, so it must equal the component's ConnectionString value
		/// character for character.
		/// </summary>
		private static readonly string ConnectionString = Server + ";User ID=workflow;Password=stand-in";

		/// <summary>
		/// Only the connection string and user name are set, as literals, so every other setting
		/// keeps the value a new GetUser starts with.
		/// </summary>
		private static GetUser Search(string userName)
		{
			return new GetUser
			{
				ConnectionString = new VariableOrValueDataType(typeof(string)) { Value = ConnectionString },
				UserName = new VariableOrValueDataType(typeof(string)) { Value = userName }
			};
		}

		/// <summary>
		/// If the component never writes the result variable, the indexer gives null and the cast
		/// passes null through; a value of any other type makes the cast throw.
		/// </summary>
		private static GetUserResult[] Run(GetUser component)
		{
			WorkflowData data = new WorkflowData();
			component.Run(data);
			return (GetUserResult[])data[component.ResultVariableName];
		}

		/// <summary>
		/// The stub's LogDebug and LogError write to Console.Error, so redirecting it captures the
		/// component's log. The finally block restores the real writer even when Run throws, in
		/// which case the exception propagates and no log is returned.
		/// </summary>
		private static string RunLogged(GetUser component, out GetUserResult[] users)
		{
			TextWriter error = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			try
			{
				users = Run(component);
			}
			finally
			{
				Console.SetError(error);
			}
			return log.ToString();
		}

		[Fact]
		public void SearchFindsTheUsersWhoseNameContainsTheText()
		{
			// The connection string carries no credentials here; they come from the token, whose
			// provider adds User ID and Password. Both the token and the user name are read
			// through variable names, not literals.
			GetUser component = Search(null);
			component.ConnectionString = new VariableOrValueDataType(typeof(string)) { Value = Server };
			component.AuthenticationToken = new VariableOrValueDataType(typeof(ProxySecurityToken)) { VariableName = "token" };
			component.UserName = new VariableOrValueDataType(typeof(string)) { VariableName = "who" };
			WorkflowData data = new WorkflowData();
			data["token"] = new ProxySecurityToken("workflow", "stand-in");
			data["who"] = "smi";

			component.Run(data);

			// No ResultVariableName was set, so this relies on the default variable name being
			// "GetUserResult".
			GetUserResult[] users = (GetUserResult[])data["GetUserResult"];
			// Ordinal ordering puts capitals before lower case (0x41 before 0x6A), so the expected
			// order holds whatever order the query returns rows in.
			Assert.Equal(new[] { "ASMITHERS", "jsmith" }, users.Select(user => user.Name).OrderBy(name => name, StringComparer.Ordinal));
			GetUserResult john = users.Single(user => user.Name == "jsmith");
			Assert.Equal(new Guid("8f1c2a7e-1d3b-4c5a-9e6f-0a1b2c3d4e01"), john.Guid);
			// string.Join writes a null field as an empty string, so a column that came back null
			// would show here as two adjacent bars.
			Assert.Equal("CORP|Mr|John|JS|Smith|John Smith|London HQ|+44 20 7946 0001|john.smith@example.com|Systems Analyst|IT|Example Ltd|"
				+ "+44 20 7946 0101|+44 7700 900001|+44 7700 900101|+44 20 7946 0201|1 High Street|PO 11|London|Greater London|EC1A 1AA|United Kingdom",
				string.Join("|", john.Domain, john.PersonalTitle, john.GivenName, john.Initials, john.Surname, john.DisplayName,
					john.OfficeLocation, john.OfficeTelephone, john.Email, john.JobTitle, john.Department, john.Company,
					john.HomeTelephone, john.Mobile, john.Pager, john.Facsimile, john.StreetAddress, john.POBox, john.City,
					john.State, john.Zip, john.Country));
			GetUserResult anna = users.Single(user => user.Name == "ASMITHERS");
			// Columns that are NULL in the database are expected to arrive as null, not as empty
			// strings.
			Assert.Null(anna.PersonalTitle);
			Assert.Null(anna.POBox);
			Assert.Equal("Smithers", anna.Surname);
		}

		[Fact]
		public void SearchMatchingNobodyLeavesAnEmptyArray()
		{
			Assert.Empty(Run(Search("nobody")));

			GetUser unset = Search(null);
			// "unset" is never written, so WorkflowData gives null for it; a null user name is
			// expected to yield an empty array too, not a null result.
			unset.UserName = new VariableOrValueDataType(typeof(string)) { VariableName = "unset" };
			Assert.Empty(Run(unset));
		}

		[Fact]
		public void MandatoryNeedsTheHostsTransaction()
		{
			GetUser component = Search("smi");
			component.TransactionConfiguration = TransactionParticipation.Mandatory;
			WorkflowData data = new WorkflowData();

			// Assert.Throws passes only when the exception is exactly Exception, not a subclass;
			// the result variable must stay unwritten.
			Exception e = Assert.Throws<Exception>(() => component.Run(data));

			Assert.StartsWith("Transaction is required", e.Message);
			Assert.Null(data[component.ResultVariableName]);
		}

		[Fact]
		public void OnlyCreateNewStaysOutOfTheHostsTransaction()
		{
			// The holder is per thread, so the component finds these entries only because Run is
			// called on this same thread.
			ThreadDataHolder holder = ThreadDataHolder.GetInstance();
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					// A new Guid on each run keeps the insert from clashing with earlier rows; the
					// row stays uncommitted until the rollback below.
					SqlCommand insert = new SqlCommand("INSERT INTO dbo.vuser (\"Guid\", name) VALUES ('" + Guid.NewGuid() + "', 'tsmith')", connection, transaction);
					insert.ExecuteNonQuery();
					holder[Constants.CONNECTION_PREFIX + ConnectionString] = connection;
					holder[Constants.TRANSACTION_PREFIX + ConnectionString] = transaction;
					try
					{
						foreach (TransactionParticipation joins in new[] { TransactionParticipation.Mandatory, TransactionParticipation.Required })
						{
							GetUser component = Search("smi");
							component.TransactionConfiguration = joins;
							Assert.Contains("tsmith", Run(component).Select(user => user.Name));
							// Joining the host's transaction must leave the host's connection
							// open.
							Assert.Equal(System.Data.ConnectionState.Open, connection.State);
						}
						// With the default setting the component uses its own connection, so the
						// uncommitted row is expected to stay invisible.
						Assert.DoesNotContain("tsmith", Run(Search("smi")).Select(user => user.Name));
					}
					finally
					{
						// Clearing the entries keeps later tests on this thread from picking up a
						// connection that is about to be disposed, and the rollback removes the
						// inserted row so the other tests still see only two matches.
						holder[Constants.CONNECTION_PREFIX + ConnectionString] = null;
						holder[Constants.TRANSACTION_PREFIX + ConnectionString] = null;
						transaction.Rollback();
					}
				}
			}
		}

		[Fact]
		public void RequiredWithoutTheHostsTransactionCommitsItsOwn()
		{
			GetUser component = Search("smi");
			component.TransactionConfiguration = TransactionParticipation.Required;
			component.IsDebugEnabled = true;

			GetUserResult[] users;
			string log = RunLogged(component, out users);

			// With no host transaction stored, Required opens and commits its own, and the log
			// shows both steps.
			Assert.Equal(2, users.Length);
			Assert.Contains("Using transaction", log);
			Assert.Contains("Commiting transaction", log);
		}

		[Fact]
		public void TimeOutAndDebugLogLeaveTheResultAsItIs()
		{
			GetUser component = Search("smith");
			component.SpecifyTimeOut = true;
			component.TimeOut = 7;
			component.IsDebugEnabled = true;

			GetUserResult[] users;
			string log = RunLogged(component, out users);

			// Results are compared by their ToString text, sorted, so only content counts and not
			// row order; the timeout and debug logging must not change what is found.
			Assert.Equal(Run(Search("smith")).Select(user => user.ToString()).OrderBy(text => text), users.Select(user => user.ToString()).OrderBy(text => text));
			Assert.Contains("Command Time Out: 7", log);
			// Debug logging writes one line per column, giving its type and value, or "is null"
			// for a NULL column.
			Assert.Contains("column Given Name has type = System.String and value = Anna", log);
			Assert.Contains("column PO Box is null", log);
		}
	}
}
