/*
 * Checks the parts of GetUser that need no database: validation through IsValid and
 * InvalidReasons, the result variable it declares, saving and loading its settings through the
 * object streams, and GetUserResult's text form and data handler. IsValid(true) stores the reasons
 * it finds, and it returns false only when a reason is above Design level, so a component can
 * carry a reported reason and still be valid.
 */
namespace GetUser.Tests
{
	using System;
	using System.Linq;

	using GetUser.SqlQuery;
	using LogicBase.Core;
	using LogicBase.Core.Data;
	using LogicBase.Core.Data.DataTypes;
	using LogicBase.Core.IO;
	using LogicBase.Framework;
	using Xunit;

	public class SettingsTests
	{
		private static VariableOrValueDataType Value(string value)
		{
			return new VariableOrValueDataType(typeof(string)) { Value = value };
		}

		/// <summary>
		/// The smallest setup that validates: the result variable name is left at its default,
		/// which must be non-empty for the first test to pass.
		/// </summary>
		private static GetUser FilledIn()
		{
			return new GetUser { ConnectionString = Value("Server=db"), UserName = Value("smi") };
		}

		[Fact]
		public void FilledInSettingsAreValid()
		{
			GetUser component = FilledIn();

			Assert.True(component.IsValid(true));
			Assert.Empty(component.InvalidReasons);
		}

		/// <summary>
		/// An empty user name passed by reference gives an Error-level reason, so IsValid is false;
		/// passed by value it gives only a Design-level warning, so IsValid stays true.
		/// </summary>
		[Theory]
		[InlineData(WebParamUsageType.PassReference, "'UserName' must be filled in", BreakLevel.Error, false)]
		[InlineData(WebParamUsageType.PassValue, "'UserName' is empty", BreakLevel.Design, true)]
		public void EmptyUserNameIsReportedByItsUsage(WebParamUsageType usage, string message, BreakLevel level, bool valid)
		{
			GetUser component = FilledIn();
			component.UserName = Value("");
			component.Usage_Input_UserName = usage;

			InvalidReason reason = Assert.Single(component.InvalidReasons);
			Assert.Equal(message, reason.Message);
			Assert.Equal(level, reason.Level);
			Assert.Equal("UserName", reason.PropertyName);
			Assert.Equal(valid, component.IsValid(true));
		}

		[Fact]
		public void EmptyUserNameIsFineWhenPassedAsNull()
		{
			// When the usage is Null, an unset user name produces no reason at all.
			GetUser component = FilledIn();
			component.Usage_Input_UserName = WebParamUsageType.Null;
			component.UserName = Value(null);

			Assert.True(component.IsValid(true));
			Assert.Empty(component.InvalidReasons);
		}

		[Fact]
		public void EmptyConnectionStringOrResultVariableNameBlocks()
		{
			// Each case rebuilds a filled-in component so that only one setting is empty, and
			// Assert.Single confirms that only that property is reported.
			GetUser component = FilledIn();
			component.ConnectionString = Value("");
			Assert.False(component.IsValid(true));
			Assert.Equal("ConnectionString", Assert.Single(component.InvalidReasons).PropertyName);

			component = FilledIn();
			component.ResultVariableName = "";
			Assert.False(component.IsValid(true));
			Assert.Equal("ResultVariableName", Assert.Single(component.InvalidReasons).PropertyName);
		}

		[Fact]
		public void DeclaresTheResultVariableAsAnArrayOfItsDataType()
		{
			GetUser component = FilledIn();
			component.ResultVariableName = "users";

			// The component declares one variable, named after ResultVariableName and holding an
			// array of GetUserResult; with an empty name it declares none.
			DataDefinition definition = Assert.Single(component.GetAddedData());
			Assert.Equal("users", definition.Name);
			Assert.Equal(typeof(GetUserResult), definition.DataType);
			Assert.True(definition.IsArray);

			component.ResultVariableName = "";
			Assert.Empty(component.GetAddedData());
		}

		[Fact]
		public void SavedSettingsLoadIntoANewComponent()
		{
			// The user name is saved as a variable reference rather than a literal, so the round
			// trip must keep VariableName as well as Value.
			GetUser saved = FilledIn();
			saved.UserName = new VariableOrValueDataType(typeof(string)) { VariableName = "who" };
			saved.Usage_Input_UserName = WebParamUsageType.PassReference;
			saved.TransactionConfiguration = TransactionParticipation.Mandatory;
			saved.ResultVariableName = "users";
			saved.SpecifyTimeOut = true;
			saved.TimeOut = 5;
			ObjectWriteStream stream = new ObjectWriteStream();
			saved.WriteToStream(stream);

			GetUser loaded = new GetUser();
			loaded.ReadFromStream(new ObjectReadStream(stream));

			Assert.Equal("Server=db", loaded.ConnectionString.Value);
			Assert.Equal("who", loaded.UserName.VariableName);
			Assert.Equal(WebParamUsageType.PassReference, loaded.Usage_Input_UserName);
			Assert.Equal(TransactionParticipation.Mandatory, loaded.TransactionConfiguration);
			Assert.Equal("users", loaded.ResultVariableName);
			Assert.True(loaded.SpecifyTimeOut);
			Assert.Equal(5, loaded.TimeOut);
		}

		[Fact]
		public void LoadingWithoutTheOptionalSettingsKeepsTheDefaults()
		{
			// Only these two keys are written, so the test expects every other setting to be
			// optional on load and to fall back to its default: PassValue, CreateNew, no timeout
			// and a timeout of 30.
			ObjectWriteStream stream = new ObjectWriteStream();
			stream.AddValue("_ConnectionString", Value("Server=db"));
			stream.AddValue("_ResultVariableName", "users");

			GetUser loaded = new GetUser();
			loaded.ReadFromStream(new ObjectReadStream(stream));

			Assert.Equal("Server=db", loaded.ConnectionString.Value);
			Assert.Equal("users", loaded.ResultVariableName);
			Assert.False(loaded.UserName.IsFilledIn());
			Assert.Equal(WebParamUsageType.PassValue, loaded.Usage_Input_UserName);
			Assert.Equal(TransactionParticipation.CreateNew, loaded.TransactionConfiguration);
			Assert.False(loaded.SpecifyTimeOut);
			Assert.Equal(30, loaded.TimeOut);
		}
	}

	public class GetUserResultTests
	{
		[Fact]
		public void ToStringNamesTheTypeAndEachColumn()
		{
			// Email is left null, which is expected to print as "Email: " with nothing after it.
			GetUserResult user = new GetUserResult { Guid = Guid.Empty, Name = "jsmith", Country = "UK" };

			// StringSplitOptions.None keeps empty pieces, so a trailing newline would add an extra
			// line and break the count.
			string[] lines = user.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

			Assert.Equal("Type: GetUserResult", lines[0]);
			// The 25 lines are the type line plus one per column: Guid, Name and the 22 other
			// fields checked in the search test.
			Assert.Equal(25, lines.Length);
			Assert.Contains("Guid: " + Guid.Empty, lines);
			Assert.Contains("Name: jsmith", lines);
			Assert.Contains("Country: UK", lines);
			Assert.Contains("Email: ", lines);
		}

		[Fact]
		public void DataHandlerCreatesAnEmptyArrayOrOneResult()
		{
			GetUserResultDataHandler handler = new GetUserResultDataHandler();

			// CreateNew(true) is expected to give an empty GetUserResult array, and
			// CreateNew(false) a single GetUserResult.
			Assert.Empty(Assert.IsType<GetUserResult[]>(handler.CreateNew(true)));
			Assert.IsType<GetUserResult>(handler.CreateNew(false));
		}
	}
}
