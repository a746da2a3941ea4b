/*
 * Looks up rows in dbo.vuser whose Name contains a given text and stores them as a GetUserResult
 * array in the run's data, under a configurable variable name. The designer properties hold the
 * connection string, an optional security token, the user-name input and how it is passed, an
 * optional command timeout and how the query joins a transaction; WriteToStream and ReadFromStream
 * persist them by key. Run resolves the parameter value and gets a connection, and possibly a
 * transaction, shared through ThreadDataHolder. It builds the command with GetCommand, checks that
 * 24 named columns come back, maps each row into a bean and commits or rolls back only a
 * transaction it started itself.
 */
namespace GetUser.SqlQuery
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Collections;
	using System.Reflection;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Drawing.Design;

	using LogicBase.Core;
	using LogicBase.Framework;
	using LogicBase.Core.Data;
	using LogicBase.Core.Data.DataTypes;
	using LogicBase.Core.Data.TypeEditors;
	using LogicBase.Core.Generators.SQL.DriverInfos;
	using LogicBase.Core.IO;
	using LogicBase.Core.Utilities;
	using LogicBase.Core.Utilities.DynamicType;
	using LogicBase.Core.Utilities.PropertySheets;
	using LogicBase.Core.PropertySheets;

	using LogicBase.Components.Default.Security;

	/// <summary>
	/// A process component with one outgoing path that runs a fixed SELECT through SqlClient.
	/// ISinglePathDataAdded lets it declare, through GetAddedData, the variable it writes. The
	/// attributes tie deployment to the SQL driver info and join the "input params" and "output
	/// params" property categories under a single "Params Usage" page.
	/// </summary>
	[
		DatabaseDriverDeploymentAttribute(typeof(SQLDriverInfo)),
		VirtuosoComponentDescription,
		PropertyPageJoin("Params Usage", new string[]{"input params","output params"})
	]
	public class GetUser : AbstractSinglePathProcessComponent, ISinglePathDataAdded
	{
		// Does nothing: every setting starts from its field initializer, and ReadFromStream later
		// overwrites the settings found in a saved stream.
		public GetUser()
		{
		}

		#region LogicBase designer defined code
		// Off by default, so GetCommand leaves the command's own timeout in place unless this is
		// switched on.
		private bool _specifyTimeOut = false;

		// Holds either a literal or a variable reference that resolves to a ProxySecurityToken at
		// run time. When it is filled in, GetConnection passes each newly created connection to
		// the token's security provider.
		private VariableOrValueDataType authenticationToken = new VariableOrValueDataType(typeof(ProxySecurityToken));
		[Category("Security")]
		[VariableType(typeof(ProxySecurityToken), false, false)]
		public VariableOrValueDataType AuthenticationToken
		{
			get { return this.authenticationToken; }
			// Like the other setters in this region, it replaces the whole value object and then
			// calls IsValid(true). A caller who changes the returned object in place, instead of
			// assigning a new one, does not trigger that call.
			set
			{
				this.authenticationToken = value;
				this.IsValid(true);
			}
		}

		[Category("inputs"), DisplayName("Specify TimeOut")]
		public bool SpecifyTimeOut
		{
			get { return this._specifyTimeOut; }
			set
			{
				this._specifyTimeOut = value;
				this.IsValid(true);
			}
		}

		// Seconds, applied only when SpecifyTimeOut is true. For SqlCommand a value of 0 means
		// waiting without limit, and a negative value makes the assignment in GetCommand throw.
		private int _timeOut = 30;
		[Category("inputs"), DisplayName("TimeOut (in seconds)"), LogicBase.Core.Utilities.PropertySheets.BoolConditionalHide("SpecifyTimeOut", LogicBase.Core.Utilities.PropertySheets.BoolConditionalHideType.HideIfNotSet)]
		public int TimeOut
		{
			get { return this._timeOut; }
			set
			{
				this._timeOut = value;
				this.IsValid(true);
			}
		}

		// Decides how the user name reaches the query. Null adds no @UserName parameter and reads
		// no value, while PassValue and PassReference both read UserName in Run; RunValidation
		// treats those two differently when UserName is empty.
		private LogicBase.Framework.WebParamUsageType _usage_Input_UserName = LogicBase.Framework.WebParamUsageType.PassValue;
		[Category("input params"), DisplayName("UserName")]
		[LogicBase.Core.PropertySheets.PropertyEditorAttribute(typeof(RadioButtonGroup))]
		public LogicBase.Framework.WebParamUsageType Usage_Input_UserName
		{
			get { return this._usage_Input_UserName; }
			set
			{
				this._usage_Input_UserName = value;
				this.IsValid(true);
			}
		}

		// The text searched for within Name. In Run a null result becomes DBNull.Value; with SQL
		// Server's default null concatenation, that makes the whole LIKE pattern null, so no row
		// matches.
		private VariableOrValueDataType _UserName = new VariableOrValueDataType(typeof(string));
		[Category("inputs"), VariableType(typeof(string), false, false)]
		[LogicBase.Core.Utilities.PropertySheets.HideIfValueIs("Usage_Input_UserName", LogicBase.Framework.WebParamUsageType.Null)]
		public VariableOrValueDataType UserName
		{
			get { return this._UserName; }
			set
			{
				this._UserName = value;
				this.IsValid(true);
			}
		}

		// CreateNew, the default, always uses a new connection and runs without a transaction.
		// Mandatory requires a transaction already stored for this connection string. Any other
		// value reuses a stored transaction or starts one of its own.
		private TransactionParticipation transactionConfiguration = TransactionParticipation.CreateNew;
		[Category("Connection Configuration")]
		public TransactionParticipation TransactionConfiguration
		{
			get { return this.transactionConfiguration; }
			set { this.transactionConfiguration = value; }
		}

		// Returns the connection for this run. A connection stored in ThreadDataHolder under the
		// connection prefix plus the resolved connection string is reused unless the configuration
		// is CreateNew; otherwise a new SqlConnection is built. The result may still be closed, so
		// Run opens it when needed and later decides from ownership whether to dispose it.
		private IDbConnection GetConnection(IData data)
		{
			string connectionString = (string)this.ConnectionString.GetValue(data);
			// The as cast yields null both when nothing is stored under the key and when the
			// stored object is not an IDbConnection, so both cases lead to a new connection.
			IDbConnection conn = ThreadDataHolder.GetInstance()[Constants.CONNECTION_PREFIX + connectionString] as IDbConnection;
			// Example: with Mandatory and a connection already stored under that key, the stored
			// connection is returned unchanged and the token is not applied again. With CreateNew,
			// a stored connection is ignored.
			if(conn == null || this.TransactionConfiguration == TransactionParticipation.CreateNew)
			{
				conn = new SqlConnection(connectionString);
				// The token is applied only to a new connection, which is still closed at this
				// point because Run opens it afterwards.
				if(this.AuthenticationToken.IsFilledIn())
				{
					ProxySecurityToken token = (ProxySecurityToken)this.AuthenticationToken.GetValue(data);
					token.SecurityProvider.SetAuthentication(conn);
				}
			}
			// The caller owns disposal decisions; this method neither opens nor registers the
			// connection it returns.
			return conn;
		}
		
		// Looks up a transaction stored in ThreadDataHolder under the transaction prefix plus the
		// resolved connection string. The as cast returns null both when nothing is stored and
		// when the stored object is not an IDbTransaction, and Run treats both cases the same.
		private IDbTransaction GetTransaction(IData data)
		{
			string connectionString = (string)this.ConnectionString.GetValue(data);
			return ThreadDataHolder.GetInstance()[Constants.TRANSACTION_PREFIX + connectionString] as IDbTransaction;
		}

		// Resolved again on every call to GetConnection and GetTransaction, so both
		// ThreadDataHolder keys within one run are built from the same text.
		private VariableOrValueDataType _ConnectionString = new VariableOrValueDataType(typeof(string));
		[VariableType(typeof(string), false, false), Category("Connection Configuration")]
		[VariableOrValueNotEmptyRule()]
		public VariableOrValueDataType ConnectionString
		{
			get { return this._ConnectionString; }
			set
			{
				this._ConnectionString = value;
				this.IsValid(true);
			}
		}

		// The type that GetAddedData declares for the result variable; Run itself always stores a
		// GetUserResult array, whatever this holds.
		private System.Type _DataType = typeof (GetUserResult);
		[Category("setup")]
		[RefreshProperties(RefreshProperties.All)]
		[NullValueRule()]
		[TypeConverter(typeof(ComplexTypeListTypeConverter))]
		public System.Type DataType
		{
			get { return this._DataType; }
			set
			{
				this._DataType = value;
				this.IsValid(true);
			}
		}

		// Name of the variable that Run writes the result array into and that GetAddedData
		// declares. A null or empty name makes GetAddedData declare nothing.
		private string _ResultVariableName = "GetUserResult";
		[Editor(typeof(VariableTypeEditor), typeof(UITypeEditor))]
		[Category("output")]
		[StringNotEmptyRule()]
		[VariableType("DataType", true, true)]
		public string ResultVariableName
		{
			get { return this._ResultVariableName; }
			set
			{
				this._ResultVariableName = value;
				this.IsValid(true);
			}
		}
		#endregion

		// Only the user-name input is checked. An unfilled UserName yields a reason when it is
		// passed by reference, a Design-level reason when it is passed by value, and none when
		// usage is Null, because then no value is read.
		protected override InvalidReason[] RunValidation()
		{
			InvalidReasonsList reasons = new InvalidReasonsList();

			if ( ! this.UserName.IsFilledIn() )
			{
				// PassReference uses the InvalidReason constructor without a break level, so the
				// reason takes that constructor's level rather than Design.
				if ( this._usage_Input_UserName == WebParamUsageType.PassReference )
				{
					reasons.Add(new InvalidReason(this, "'UserName' must be filled in", "UserName"));
				}
				else if ( this._usage_Input_UserName == WebParamUsageType.PassValue )
				{
					reasons.Add(new InvalidReason(this, "'UserName' is empty", BreakLevel.Design, "UserName"));
				}
			}

			return reasons.GetInvalidReasons();
		}

		// Declares at most one variable. Example: the name "GetUserResult" with type GetUserResult
		// gives one definition, while an empty name or a null type gives an empty array.
		public DataDefinition[] GetAddedData()
		{
			DataDefinitionCollection collection = new DataDefinitionCollection();
			// Both conditions are checked because ResultVariableName and DataType can each be set
			// to an empty or null value through their setters or ReadFromStream.
			if(this.ResultVariableName != null && this.ResultVariableName.Length > 0 && this.DataType != null)
			{
				collection.Add(new DataDefinition(this.ResultVariableName, this.DataType, true));
			}

			return collection.Definitions;
		}


		// Writes the base state first, then eight keyed values. The keys, not the field names, are
		// the contract with ReadFromStream, so "transactionParticipation" must stay as it is even
		// though the field is named transactionConfiguration.
		public override void WriteToStream(ObjectWriteStream stream)
		{
			base.WriteToStream (stream);

			stream.AddValue("authenticationToken", authenticationToken);
			stream.AddValue("_ConnectionString", this._ConnectionString);
			stream.AddValue("transactionParticipation", this.transactionConfiguration);
			stream.AddValue("_ResultVariableName", this._ResultVariableName);
			stream.AddValue("_UserName", this._UserName);
			stream.AddValue("_usage_Input_UserName", this._usage_Input_UserName);
			stream.AddValue("_specifyTimeOut", this._specifyTimeOut);
			stream.AddValue("_timeOut", this._timeOut);
		}
		// Reads in the same base-first order as WriteToStream. _ConnectionString and
		// _ResultVariableName are read without a presence check. Every other key is optional and,
		// when it is missing, leaves the initializer value, such as a 30-second timeout, PassValue
		// usage or CreateNew.
		public override void ReadFromStream(ObjectReadStream stream)
		{
			base.ReadFromStream (stream);

			if(stream.ContainsValue("authenticationToken"))
			{
				this.authenticationToken = stream.GetValue("authenticationToken", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType)) as VariableOrValueDataType;
			}
			this._ConnectionString = (VariableOrValueDataType)stream.GetValue("_ConnectionString", typeof(VariableOrValueDataType));
			if(stream.ContainsValue("transactionParticipation"))
			{
				this.transactionConfiguration = (TransactionParticipation)stream.GetValue("transactionParticipation", typeof (TransactionParticipation));
			}
			this._ResultVariableName = (string)stream.GetValue("_ResultVariableName", typeof (string));

			// This and the following presence checks let a stream that lacks a key load, keeping
			// the defaults from the field initializers.
			if(stream.ContainsValue("_UserName"))
			{
				this._UserName = (VariableOrValueDataType)stream.GetValue("_UserName", typeof(VariableOrValueDataType));
			}
			if(stream.ContainsValue("_usage_Input_UserName"))
			{
				this._usage_Input_UserName = (WebParamUsageType)stream.GetValue("_usage_Input_UserName", typeof (WebParamUsageType));
			}
			if(stream.ContainsValue("_specifyTimeOut"))
			{
				this._specifyTimeOut = stream.GetBoolean("_specifyTimeOut");
			}
			if(stream.ContainsValue("_timeOut"))
			{
				this._timeOut = stream.GetInt32("_timeOut");
			}
		}

		// Builds a text command on the given connection with at most one parameter. When usage is
		// not Null, values must hold "__UserName", because the parameter value is taken from that
		// key. The command is not yet tied to a transaction; Run attaches one afterwards when it
		// has one.
		private IDbCommand GetCommand(string sql, IData data, Hashtable values, IDbConnection con)
		{
			IDbCommand cmd = con.CreateCommand();
			IDbDataParameter parameter;
			
			// Mirrors the check in Run: the parameter is added only when Run also stored a value
			// for it.
			if(this._usage_Input_UserName != WebParamUsageType.Null)
			{
				// A SqlParameter is created directly rather than through the command, which fits
				// the SqlConnection that GetConnection creates.
				parameter = new SqlParameter();
				parameter.ParameterName = "@UserName";
				parameter.Direction = ParameterDirection.Input;
				// DbType.String maps to nvarchar; no size is set, so SqlClient infers it from the
				// value.
				parameter.DbType = DbType.String;
				// Run stores DBNull.Value for a null name, so the parameter always carries a value
				// when this branch runs.
				parameter.Value = values["__UserName"];
				cmd.Parameters.Add(parameter);
			}
			// The SQL text is logged before the command is configured, so a later failure in
			// execution can be matched to this entry.
			if(this.IsDebugEnabled)
			{
				this.LogDebug(data, "sql script to execute: " + sql);
			}
			cmd.CommandType = System.Data.CommandType.Text;
			
			// Without SpecifyTimeOut the command keeps its default of 30 seconds for SqlCommand.
			// With it, TimeOut is copied unchanged, so 0 removes the limit.
			if(this.SpecifyTimeOut)
			{
				cmd.CommandTimeout = this.TimeOut;
				if(this.IsDebugEnabled)
				{
					this.LogDebug(data, "Command Time Out: " + cmd.CommandTimeout);
				}
			}
			// CommandText is set last; the debug entry above already shows the same text.
			cmd.CommandText = sql;
			
			return cmd;
		}

		// Returns the ColumnOrder of the first ReturnedColumnAttribute declared directly on the
		// property, with inherited attributes not searched, or -1 when there is none.
		private int GetColumnOrder(PropertyInfo property)
		{
			object[] returnedColumns = property.GetCustomAttributes(typeof(ReturnedColumnAttribute), false);
			if(returnedColumns.Length > 0)
			{
				return ((ReturnedColumnAttribute)returnedColumns[0]).ColumnOrder;
			}
			return -1;
		}

		// Runs the query once per call. The parameter value is resolved before the connection is
		// opened, and the transaction choice is made before the try block. From execution on,
		// everything runs in try/catch/finally, so a transaction or connection owned by this call
		// is committed or rolled back and then disposed, whether the query succeeds or fails.
		public override void Run(IData data) 
		{
			string query_sql;
			
			// Carries parameter values from here to GetCommand under the key "__UserName".
			Hashtable query_sqlvalues = new Hashtable();
			object __UserName;
			// With Null usage, no value is read and the table stays empty, matching GetCommand,
			// which then adds no parameter.
			if(this._usage_Input_UserName != WebParamUsageType.Null)
			{
				__UserName = this.UserName.GetValue(data);
				// A null value is replaced with DBNull.Value, because a SqlParameter whose Value
				// is null is sent as if no value had been supplied. The string cast throws
				// InvalidCastException if the resolved value is not a string.
				if(__UserName == null) { query_sqlvalues["__UserName"] = DBNull.Value; }
				else { query_sqlvalues["__UserName"] = (string)__UserName; } 
			}
			IDbConnection con = GetConnection(data);
			// A connection reused from ThreadDataHolder may already be open, so only a closed
			// connection is opened.
			if(con.State != ConnectionState.Open)
			{
				con.Open();
			}
			// Declared before the try block so that the catch and finally blocks can reach them.
			IDbCommand query_cmd = null;
			IDbTransaction query_trans = null;
			// True only when this call starts its own transaction. It decides the commit, the
			// rollback and the disposal of that transaction, and whether the connection is
			// disposed in finally.
			bool query_ownTrans = false;

			// Selects every column of dbo.vuser whose Name contains the parameter anywhere.
			// Example: @UserName "ann" builds the pattern '%ann%', which matches both "Joanna" and
			// "Ann"; whether case matters depends on the column's collation.
			query_sql = @"SELECT *
FROM dbo.vuser
WHERE Name like '%' + @UserName + '%'";
			query_cmd = GetCommand(query_sql, data, query_sqlvalues, con);

			// With CreateNew, no stored transaction is looked up at all, so the query runs outside
			// any transaction on its own connection.
			query_trans = this.TransactionConfiguration == TransactionParticipation.CreateNew ? null : this.GetTransaction(data);
			// Mandatory never starts its own transaction: a missing stored transaction stops the
			// run here, before the command executes.
			if(query_trans == null && this.TransactionConfiguration == TransactionParticipation.Mandatory)
			{
				throw new Exception("Transaction is required per the configuration of this component, cannot execute statement because there is no transaction");
			}
			// Reset before the try block, so the finally block sees false unless this call
			// actually begins a transaction.
			query_ownTrans = false;
			try
			{
				// Reached only for configurations other than CreateNew and Mandatory that found no
				// stored transaction. These get a transaction of their own, marked as owned so
				// that this call commits and disposes it.
				if(query_trans == null && this.TransactionConfiguration != TransactionParticipation.CreateNew)
				{
					query_ownTrans = true;
					try
					{
						// If starting the transaction fails, the error is only logged at debug
						// level and query_trans stays null, so the query runs without a
						// transaction. query_ownTrans is still true, so the connection is disposed
						// in finally.
						query_trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
					}
					catch ( Exception e )
					{
						if(this.IsDebugEnabled)
						{
							this.LogDebug(data, string.Format("Error starting own transaction : {0}", e));
						}
					}
				}
				// Covers both a stored transaction and one started just above; a null transaction
				// here means the command runs on its own.
				if(query_trans != null)
				{
					if(this.IsDebugEnabled)
					{
						this.LogDebug(data, "Using transaction");	
					}
					// Attaching is needed because SqlClient refuses to run a command on a
					// connection with a pending local transaction unless the command is enlisted
					// in it.
					query_cmd.Transaction = query_trans;
				}
				if(this.IsDebugEnabled)
				{
					this.LogDebug(data, "ExecuteReader query " + query_cmd.CommandText);
				}
				// The cast holds because the command comes from a SqlConnection; any other reader
				// type would throw InvalidCastException here.
				SqlDataReader query_reader = (SqlDataReader)query_cmd.ExecuteReader();
				// The result must have exactly 24 columns, one for each property mapped below.
				// Example: if dbo.vuser gains a column, FieldCount is 25 and the run fails here
				// before any row is read.
				if(query_reader.FieldCount != 24 )
				{
					// This exception is logged here, and again by the outer catch when error
					// logging is on.
					Exception e = new Exception( string.Format("Readed Fields Count ({0}) is different from Expected Fields Count (24)", query_reader.FieldCount) );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				// Maps each expected column name to its ordinal once per run, so the row loop
				// indexes by position instead of resolving names on every row. The count check
				// does not prove the names, which is why each name is looked up.
				Dictionary <string, int> query_orderOfColumns = new Dictionary<string, int>();
				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Guid'"); }
					// GetOrdinal throws IndexOutOfRangeException for an unknown name. Each block
					// turns that into an exception naming the missing column, logs it and throws
					// it on to the outer catch, which rolls back an owned transaction.
					query_orderOfColumns.Add("Guid", query_reader.GetOrdinal("Guid"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Guid' found at position " + query_orderOfColumns["Guid"]); }
				}
				catch (IndexOutOfRangeException)
				{
					// The new exception replaces the IndexOutOfRangeException, so only the column
					// name reaches the logs and callers.
					Exception e = new Exception( string.Format("Column 'Guid' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Name'"); }
					query_orderOfColumns.Add("Name", query_reader.GetOrdinal("Name"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Name' found at position " + query_orderOfColumns["Name"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Name' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Domain'"); }
					query_orderOfColumns.Add("Domain", query_reader.GetOrdinal("Domain"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Domain' found at position " + query_orderOfColumns["Domain"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Domain' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Personal Title'"); }
					// Names containing spaces are passed to GetOrdinal exactly as the view names
					// the column; the dictionary key and the lookup text in the row loop must stay
					// identical.
					query_orderOfColumns.Add("Personal Title", query_reader.GetOrdinal("Personal Title"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Personal Title' found at position " + query_orderOfColumns["Personal Title"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Personal Title' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Given Name'"); }
					query_orderOfColumns.Add("Given Name", query_reader.GetOrdinal("Given Name"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Given Name' found at position " + query_orderOfColumns["Given Name"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Given Name' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Initials'"); }
					query_orderOfColumns.Add("Initials", query_reader.GetOrdinal("Initials"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Initials' found at position " + query_orderOfColumns["Initials"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Initials' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Surname'"); }
					query_orderOfColumns.Add("Surname", query_reader.GetOrdinal("Surname"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Surname' found at position " + query_orderOfColumns["Surname"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Surname' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Display Name'"); }
					query_orderOfColumns.Add("Display Name", query_reader.GetOrdinal("Display Name"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Display Name' found at position " + query_orderOfColumns["Display Name"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Display Name' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Office Location'"); }
					query_orderOfColumns.Add("Office Location", query_reader.GetOrdinal("Office Location"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Office Location' found at position " + query_orderOfColumns["Office Location"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Office Location' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Office Telephone'"); }
					query_orderOfColumns.Add("Office Telephone", query_reader.GetOrdinal("Office Telephone"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Office Telephone' found at position " + query_orderOfColumns["Office Telephone"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Office Telephone' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Email'"); }
					query_orderOfColumns.Add("Email", query_reader.GetOrdinal("Email"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Email' found at position " + query_orderOfColumns["Email"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Email' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Job Title'"); }
					query_orderOfColumns.Add("Job Title", query_reader.GetOrdinal("Job Title"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Job Title' found at position " + query_orderOfColumns["Job Title"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Job Title' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Department'"); }
					query_orderOfColumns.Add("Department", query_reader.GetOrdinal("Department"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Department' found at position " + query_orderOfColumns["Department"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Department' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Company'"); }
					query_orderOfColumns.Add("Company", query_reader.GetOrdinal("Company"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Company' found at position " + query_orderOfColumns["Company"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Company' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Home Telephone'"); }
					query_orderOfColumns.Add("Home Telephone", query_reader.GetOrdinal("Home Telephone"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Home Telephone' found at position " + query_orderOfColumns["Home Telephone"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Home Telephone' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Mobile'"); }
					query_orderOfColumns.Add("Mobile", query_reader.GetOrdinal("Mobile"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Mobile' found at position " + query_orderOfColumns["Mobile"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Mobile' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Pager'"); }
					query_orderOfColumns.Add("Pager", query_reader.GetOrdinal("Pager"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Pager' found at position " + query_orderOfColumns["Pager"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Pager' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Facsimile'"); }
					query_orderOfColumns.Add("Facsimile", query_reader.GetOrdinal("Facsimile"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Facsimile' found at position " + query_orderOfColumns["Facsimile"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Facsimile' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Street Address'"); }
					query_orderOfColumns.Add("Street Address", query_reader.GetOrdinal("Street Address"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Street Address' found at position " + query_orderOfColumns["Street Address"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Street Address' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'PO Box'"); }
					query_orderOfColumns.Add("PO Box", query_reader.GetOrdinal("PO Box"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'PO Box' found at position " + query_orderOfColumns["PO Box"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'PO Box' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'City'"); }
					query_orderOfColumns.Add("City", query_reader.GetOrdinal("City"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'City' found at position " + query_orderOfColumns["City"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'City' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'State'"); }
					query_orderOfColumns.Add("State", query_reader.GetOrdinal("State"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'State' found at position " + query_orderOfColumns["State"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'State' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Zip'"); }
					query_orderOfColumns.Add("Zip", query_reader.GetOrdinal("Zip"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Zip' found at position " + query_orderOfColumns["Zip"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Zip' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}

				try 
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "Finding column 'Country'"); }
					// Last of the 24 lookups. Once it succeeds, every key the row loop reads is
					// present, so the dictionary indexing there cannot throw KeyNotFoundException.
					query_orderOfColumns.Add("Country", query_reader.GetOrdinal("Country"));
					if(this.IsDebugEnabled) { this.LogDebug(data, "Column 'Country' found at position " + query_orderOfColumns["Country"]); }
				}
				catch (IndexOutOfRangeException)
				{
					Exception e = new Exception( string.Format("Column 'Country' was not found.") );
					if(this.IsErrorEnabled)
					{
						this.LogError(data, e);
					}
					throw e;
				}


				// Collects one GetUserResult per row. An empty result leaves the list empty, which
				// still produces a zero-length array for the output variable.
				ArrayList query_beanArrayList = new ArrayList();
				// Each pass reads one row and fills the bean column by column, in the same order
				// as the lookups above. A conversion error stops the whole run, so no partial
				// array is stored.
				while(query_reader.Read())
				{
					if(this.IsDebugEnabled) { this.LogDebug(data, "reading in data row"); }
					// A new bean for every row; columns that are DBNull are skipped and keep
					// whatever value a new GetUserResult starts with.
					GetUserResult query_myBean = new GetUserResult();

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Guid'"); }
					int query_columnOrdinalGuid = query_orderOfColumns["Guid"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalGuid); }

					// Checked first, so a null column leaves the property unset instead of being
					// passed to Convert.ChangeType.
					if(!query_reader.IsDBNull(query_columnOrdinalGuid))
					{
						try
						{
							// Convert.ChangeType returns the value unchanged when it is already a
							// Guid, which is what a uniqueidentifier column yields. A column of
							// another type makes it throw InvalidCastException, because Guid is
							// not IConvertible.
							query_myBean.Guid = (System.Guid)Convert.ChangeType( query_reader[query_columnOrdinalGuid], typeof(System.Guid));
						}
						catch ( Exception e )
						{
							// The conversion error is logged only when debug logging is on. The
							// bare throw keeps the original stack trace, and the outer catch logs
							// the error again at error level.
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Guid'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Guid", "System.Guid", query_myBean.Guid)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Guid is null"); }
					}
					// Logs the whole bean after each column, so a debug log shows it being filled
					// field by field.
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Name'"); }
					int query_columnOrdinalName = query_orderOfColumns["Name"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalName); }

					if(!query_reader.IsDBNull(query_columnOrdinalName))
					{
						try
						{
							// Converting to string accepts any IConvertible column type, so a
							// non-text column still maps, stored as the string form of its value.
							query_myBean.Name = (string)Convert.ChangeType( query_reader[query_columnOrdinalName], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Name'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Name", "System.String", query_myBean.Name)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Name is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Domain'"); }
					int query_columnOrdinalDomain = query_orderOfColumns["Domain"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalDomain); }

					if(!query_reader.IsDBNull(query_columnOrdinalDomain))
					{
						try
						{
							query_myBean.Domain = (string)Convert.ChangeType( query_reader[query_columnOrdinalDomain], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Domain'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Domain", "System.String", query_myBean.Domain)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Domain is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Personal Title'"); }
					int query_columnOrdinalPersonalTitle = query_orderOfColumns["Personal Title"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalPersonalTitle); }

					if(!query_reader.IsDBNull(query_columnOrdinalPersonalTitle))
					{
						try
						{
							query_myBean.PersonalTitle = (string)Convert.ChangeType( query_reader[query_columnOrdinalPersonalTitle], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Personal Title'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Personal Title", "System.String", query_myBean.PersonalTitle)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Personal Title is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Given Name'"); }
					int query_columnOrdinalGivenName = query_orderOfColumns["Given Name"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalGivenName); }

					if(!query_reader.IsDBNull(query_columnOrdinalGivenName))
					{
						try
						{
							query_myBean.GivenName = (string)Convert.ChangeType( query_reader[query_columnOrdinalGivenName], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Given Name'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Given Name", "System.String", query_myBean.GivenName)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Given Name is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Initials'"); }
					int query_columnOrdinalInitials = query_orderOfColumns["Initials"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalInitials); }

					if(!query_reader.IsDBNull(query_columnOrdinalInitials))
					{
						try
						{
							query_myBean.Initials = (string)Convert.ChangeType( query_reader[query_columnOrdinalInitials], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Initials'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Initials", "System.String", query_myBean.Initials)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Initials is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Surname'"); }
					int query_columnOrdinalSurname = query_orderOfColumns["Surname"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalSurname); }

					if(!query_reader.IsDBNull(query_columnOrdinalSurname))
					{
						try
						{
							query_myBean.Surname = (string)Convert.ChangeType( query_reader[query_columnOrdinalSurname], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Surname'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Surname", "System.String", query_myBean.Surname)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Surname is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Display Name'"); }
					int query_columnOrdinalDisplayName = query_orderOfColumns["Display Name"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalDisplayName); }

					if(!query_reader.IsDBNull(query_columnOrdinalDisplayName))
					{
						try
						{
							query_myBean.DisplayName = (string)Convert.ChangeType( query_reader[query_columnOrdinalDisplayName], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Display Name'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Display Name", "System.String", query_myBean.DisplayName)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Display Name is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Office Location'"); }
					int query_columnOrdinalOfficeLocation = query_orderOfColumns["Office Location"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalOfficeLocation); }

					if(!query_reader.IsDBNull(query_columnOrdinalOfficeLocation))
					{
						try
						{
							query_myBean.OfficeLocation = (string)Convert.ChangeType( query_reader[query_columnOrdinalOfficeLocation], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Office Location'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Office Location", "System.String", query_myBean.OfficeLocation)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Office Location is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Office Telephone'"); }
					int query_columnOrdinalOfficeTelephone = query_orderOfColumns["Office Telephone"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalOfficeTelephone); }

					if(!query_reader.IsDBNull(query_columnOrdinalOfficeTelephone))
					{
						try
						{
							query_myBean.OfficeTelephone = (string)Convert.ChangeType( query_reader[query_columnOrdinalOfficeTelephone], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Office Telephone'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Office Telephone", "System.String", query_myBean.OfficeTelephone)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Office Telephone is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Email'"); }
					int query_columnOrdinalEmail = query_orderOfColumns["Email"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalEmail); }

					if(!query_reader.IsDBNull(query_columnOrdinalEmail))
					{
						try
						{
							query_myBean.Email = (string)Convert.ChangeType( query_reader[query_columnOrdinalEmail], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Email'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Email", "System.String", query_myBean.Email)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Email is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Job Title'"); }
					int query_columnOrdinalJobTitle = query_orderOfColumns["Job Title"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalJobTitle); }

					if(!query_reader.IsDBNull(query_columnOrdinalJobTitle))
					{
						try
						{
							query_myBean.JobTitle = (string)Convert.ChangeType( query_reader[query_columnOrdinalJobTitle], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Job Title'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Job Title", "System.String", query_myBean.JobTitle)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Job Title is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Department'"); }
					int query_columnOrdinalDepartment = query_orderOfColumns["Department"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalDepartment); }

					if(!query_reader.IsDBNull(query_columnOrdinalDepartment))
					{
						try
						{
							query_myBean.Department = (string)Convert.ChangeType( query_reader[query_columnOrdinalDepartment], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Department'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Department", "System.String", query_myBean.Department)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Department is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Company'"); }
					int query_columnOrdinalCompany = query_orderOfColumns["Company"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalCompany); }

					if(!query_reader.IsDBNull(query_columnOrdinalCompany))
					{
						try
						{
							query_myBean.Company = (string)Convert.ChangeType( query_reader[query_columnOrdinalCompany], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Company'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Company", "System.String", query_myBean.Company)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Company is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Home Telephone'"); }
					int query_columnOrdinalHomeTelephone = query_orderOfColumns["Home Telephone"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalHomeTelephone); }

					if(!query_reader.IsDBNull(query_columnOrdinalHomeTelephone))
					{
						try
						{
							query_myBean.HomeTelephone = (string)Convert.ChangeType( query_reader[query_columnOrdinalHomeTelephone], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Home Telephone'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Home Telephone", "System.String", query_myBean.HomeTelephone)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Home Telephone is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Mobile'"); }
					int query_columnOrdinalMobile = query_orderOfColumns["Mobile"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalMobile); }

					if(!query_reader.IsDBNull(query_columnOrdinalMobile))
					{
						try
						{
							query_myBean.Mobile = (string)Convert.ChangeType( query_reader[query_columnOrdinalMobile], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Mobile'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Mobile", "System.String", query_myBean.Mobile)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Mobile is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Pager'"); }
					int query_columnOrdinalPager = query_orderOfColumns["Pager"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalPager); }

					if(!query_reader.IsDBNull(query_columnOrdinalPager))
					{
						try
						{
							query_myBean.Pager = (string)Convert.ChangeType( query_reader[query_columnOrdinalPager], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Pager'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Pager", "System.String", query_myBean.Pager)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Pager is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Facsimile'"); }
					int query_columnOrdinalFacsimile = query_orderOfColumns["Facsimile"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalFacsimile); }

					if(!query_reader.IsDBNull(query_columnOrdinalFacsimile))
					{
						try
						{
							query_myBean.Facsimile = (string)Convert.ChangeType( query_reader[query_columnOrdinalFacsimile], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Facsimile'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Facsimile", "System.String", query_myBean.Facsimile)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Facsimile is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Street Address'"); }
					int query_columnOrdinalStreetAddress = query_orderOfColumns["Street Address"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalStreetAddress); }

					if(!query_reader.IsDBNull(query_columnOrdinalStreetAddress))
					{
						try
						{
							query_myBean.StreetAddress = (string)Convert.ChangeType( query_reader[query_columnOrdinalStreetAddress], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Street Address'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Street Address", "System.String", query_myBean.StreetAddress)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Street Address is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'PO Box'"); }
					int query_columnOrdinalPOBox = query_orderOfColumns["PO Box"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalPOBox); }

					if(!query_reader.IsDBNull(query_columnOrdinalPOBox))
					{
						try
						{
							query_myBean.POBox = (string)Convert.ChangeType( query_reader[query_columnOrdinalPOBox], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'PO Box'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "PO Box", "System.String", query_myBean.POBox)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column PO Box is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'City'"); }
					int query_columnOrdinalCity = query_orderOfColumns["City"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalCity); }

					if(!query_reader.IsDBNull(query_columnOrdinalCity))
					{
						try
						{
							query_myBean.City = (string)Convert.ChangeType( query_reader[query_columnOrdinalCity], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'City'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "City", "System.String", query_myBean.City)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column City is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'State'"); }
					int query_columnOrdinalState = query_orderOfColumns["State"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalState); }

					if(!query_reader.IsDBNull(query_columnOrdinalState))
					{
						try
						{
							query_myBean.State = (string)Convert.ChangeType( query_reader[query_columnOrdinalState], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'State'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "State", "System.String", query_myBean.State)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column State is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Zip'"); }
					int query_columnOrdinalZip = query_orderOfColumns["Zip"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalZip); }

					if(!query_reader.IsDBNull(query_columnOrdinalZip))
					{
						try
						{
							// Example of the string mapping: if the view returned Zip as an
							// integer, 12345 would be stored as the text "12345".
							query_myBean.Zip = (string)Convert.ChangeType( query_reader[query_columnOrdinalZip], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Zip'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Zip", "System.String", query_myBean.Zip)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Zip is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }

					if(this.IsDebugEnabled) { this.LogDebug(data, "Reading column 'Country'"); }
					int query_columnOrdinalCountry = query_orderOfColumns["Country"];
					if(this.IsDebugEnabled) { this.LogDebug(data, "columnorder = " + query_columnOrdinalCountry); }

					if(!query_reader.IsDBNull(query_columnOrdinalCountry))
					{
						try
						{
							// Last of the 24 columns. A newly mapped column needs a lookup above,
							// a block here and a higher expected count in the FieldCount check.
							query_myBean.Country = (string)Convert.ChangeType( query_reader[query_columnOrdinalCountry], typeof(string));
						}
						catch ( Exception e )
						{
							if(this.IsDebugEnabled) { this.LogError(data, e, "Error converting type for Column 'Country'"); }
							throw;
						}
						if(this.IsDebugEnabled) { this.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Country", "System.String", query_myBean.Country)); }
					}
					else
					{
						if(this.IsDebugEnabled) { this.LogDebug(data, "column Country is null"); }
					}
					if(this.IsDebugEnabled) { this.LogDebug(data, query_myBean.ToString()); }


					// The bean is added only after all 24 columns of the row have been read
					// without error.
					query_beanArrayList.Add(query_myBean);
				} // end while(query_reader.Read())
				// Reached only after Read returns false; a failure inside the loop skips the entry
				// and goes to the catch block.
				if(this.IsDebugEnabled) { this.LogDebug(data, "done reading in data row"); }

				// ToArray with the element type produces a typed GetUserResult[], so consumers of
				// the variable get that array type. A query with no matching rows stores a
				// zero-length array, not null.
				data[this.ResultVariableName] = query_beanArrayList.ToArray(typeof(GetUserResult));
				// The reader is closed before the commit, because the connection cannot commit
				// while a reader is still open on it.
				query_reader.Close();

				// Only a transaction started by this call is committed; a stored transaction is
				// left to whatever stored it.
				if(query_trans != null)
				{
					if(query_ownTrans)
					{
						if(this.IsDebugEnabled)
						{
							this.LogDebug(data, "Commiting transaction");
						}
						// The commit happens after the result is already stored in data, so a
						// failed commit leaves the array in place while the catch block rethrows.
						query_trans.Commit();
					}
				}
				// Logs the parameters after the reader is closed; with only an input parameter,
				// the values shown are the ones that were sent.
				if(this.IsDebugEnabled)
				{
					this.LogDebug(data, "Parameters after query execution:");
					foreach(IDataParameter p in query_cmd.Parameters)
					{
						this.LogDebug(data, string.Format("Name : {0}, Direction : {1}, DbType : {2}, Value : {3}", p.ParameterName, p.Direction, p.DbType, p.Value));
					}
				}
			}
			catch ( Exception e )
			{
				// Rolls back only an owned transaction. A failed rollback is logged at debug level
				// and swallowed, so the exception that is rethrown is the original one.
				if(query_trans != null)
				{
					if(query_ownTrans)
					{
						try
						{
							// Wrapped separately because the rollback can itself fail, for example
							// when the connection is already broken, and that failure must not
							// replace the error being handled.
							query_trans.Rollback();
						}
						catch( Exception e1 )
						{
							if(this.IsDebugEnabled)
							{
								this.LogDebug(data, string.Format("Error trying to rollback transaction : {0}", e1));
							}
						}
					}
				}
				if(this.IsErrorEnabled)
				{
					this.LogError(data, e);
				}
				// Rethrows the original exception with its stack trace after logging.
				throw;
			}
			finally
			{
				// Runs on success and on failure. Disposing the owned transaction after its commit
				// or rollback releases it, and errors here are logged and swallowed so they do not
				// hide the outcome.
				if(query_trans != null)
				{
					if(query_ownTrans)
					{
						try
						{
							query_trans.Dispose();
						}
						catch( Exception e )
						{
							if(this.IsDebugEnabled)
							{
								this.LogDebug(data, string.Format("Error disposing transaction : {0}", e));
							}
						}
					}
				}
				// query_cmd is always assigned before the try block, so this check only guards
				// against its initial null.
				if(query_cmd != null)
				{
					query_cmd.Dispose();
				}
				// The connection is disposed when the configuration is CreateNew or this call
				// started its own transaction. When a stored transaction was used, the connection
				// is left open so that later work on that transaction can continue.
				if(query_ownTrans || this.TransactionConfiguration == TransactionParticipation.CreateNew)
				{
					if ( con != null )
						con.Dispose();
				}
			}
		} // end Run
	}
}
