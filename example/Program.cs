// Does the host's part for one GetUser: fills its settings, validates them and runs it.
// Usage: GetUser.Example.exe CONNECTION_STRING USER_NAME [--debug]
namespace GetUser.Example
{
	using System;

	using GetUser.SqlQuery;
	using LogicBase.Core;
	using LogicBase.Core.Data;
	using LogicBase.Core.Data.DataTypes;

	public static class Program
	{
		public static int Main(string[] args)
		{
			// Exit code 2 means bad usage, 1 an invalid setup or a failed run, and 0 success;
			// debug turns on only when the third argument is exactly --debug.
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: GetUser.Example.exe CONNECTION_STRING USER_NAME [--debug]");
				return 2;
			}
			GetUser component = new GetUser();
			component.IsDebugEnabled = args.Length > 2 && args[2] == "--debug";
			component.ConnectionString = new VariableOrValueDataType(typeof(string)) { Value = args[0] };
			component.UserName = new VariableOrValueDataType(typeof(string)) { Value = args[1] };

			// Reasons are printed before the result is checked, so any that IsValid records show
			// even when it returns true.
			bool valid = component.IsValid(true);
			foreach (InvalidReason reason in component.InvalidReasons)
			{
				Console.WriteLine(reason);
			}
			if (!valid)
			{
				return 1;
			}

			WorkflowData data = new WorkflowData();
			try
			{
				component.Run(data);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message);
				return 1;
			}
			// Run's output is read back from data under ResultVariableName and must be a
			// GetUserResult array for this cast.
			GetUserResult[] users = (GetUserResult[])data[component.ResultVariableName];
			Console.WriteLine(users.Length + " user(s) found");
			foreach (GetUserResult user in users)
			{
				Console.WriteLine();
				Console.WriteLine(user);
			}
			return 0;
		}
	}
}
