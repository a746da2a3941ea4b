// Stand-in for Symantec Workflow's LogicBase framework: the streams that a component saves its settings to
// and loads them from, written from GetUser's calls only. It is not the real LogicBase.
namespace LogicBase.Core.IO
{
	using System;
	using System.Collections.Generic;

	public class ObjectWriteStream
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void AddValue(string name, object value)
		{
			this.values[name] = value;
		}

		internal Dictionary<string, object> Values
		{
			get { return this.values; }
		}
	}

	// Reads back what an ObjectWriteStream was given.
	public class ObjectReadStream
	{
		private readonly Dictionary<string, object> values;

		public ObjectReadStream(ObjectWriteStream written)
		{
			this.values = new Dictionary<string, object>(written.Values);
		}

		public bool ContainsValue(string name)
		{
			return this.values.ContainsKey(name);
		}

		public object GetValue(string name, Type type)
		{
			return this.values[name];
		}

		public bool GetBoolean(string name)
		{
			return (bool)this.values[name];
		}

		public int GetInt32(string name)
		{
			return (int)this.values[name];
		}
	}
}
