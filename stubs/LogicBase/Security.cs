// Stand-in for Symantec Workflow's LogicBase framework: the proxy security token, written from GetUser's
// calls only. It is not the real LogicBase.
namespace LogicBase.Components.Default.Security
{
	using System.Data;
	using System.Data.Common;

	// A user name and password that a workflow hands to the components that connect on its behalf.
	public class ProxySecurityToken
	{
		public ProxySecurityToken(string userName, string password)
		{
			this.UserName = userName;
			this.Password = password;
		}

		public string UserName { get; private set; }
		public string Password { get; private set; }

		public ProxySecurityProvider SecurityProvider
		{
			get { return new ProxySecurityProvider(this); }
		}
	}

	public class ProxySecurityProvider
	{
		private readonly ProxySecurityToken token;

		public ProxySecurityProvider(ProxySecurityToken token)
		{
			this.token = token;
		}

		// Sets the token's credentials on a connection that is not open yet.
		public void SetAuthentication(IDbConnection connection)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connection.ConnectionString;
			builder["User ID"] = this.token.UserName;
			builder["Password"] = this.token.Password;
			connection.ConnectionString = builder.ConnectionString;
		}
	}
}
