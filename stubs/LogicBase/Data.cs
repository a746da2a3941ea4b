// Stand-in for Symantec Workflow's LogicBase framework: workflow data, variables and data types,
// written from GetUser's calls only. It is not the real LogicBase.
namespace LogicBase.Core.Data
{
	using System;
	using System.Collections.Generic;

	// The workflow's variables by name; an unset one reads as null.
	public interface IData
	{
		object this[string name] { get; set; }
	}

	// The host's own variables, handed to a component's Run.
	public class WorkflowData : IData
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object this[string name]
		{
			get
			{
				object value;
				this.values.TryGetValue(name, out value);
				return value;
			}
			set { this.values[name] = value; }
		}
	}

	public class DataDefinition
	{
		public DataDefinition(string name, Type dataType, bool isArray)
		{
			this.Name = name;
			this.DataType = dataType;
			this.IsArray = isArray;
		}

		public string Name { get; private set; }
		public Type DataType { get; private set; }
		public bool IsArray { get; private set; }
	}

	public class DataDefinitionCollection
	{
		private readonly List<DataDefinition> definitions = new List<DataDefinition>();

		public void Add(DataDefinition definition)
		{
			this.definitions.Add(definition);
		}

		public DataDefinition[] Definitions
		{
			get { return this.definitions.ToArray(); }
		}
	}

	// Per-thread values, where the host's transaction parts leave the open connection and transaction.
	public class ThreadDataHolder
	{
		[ThreadStatic]
		private static ThreadDataHolder instance;

		private readonly WorkflowData values = new WorkflowData();

		public static ThreadDataHolder GetInstance()
		{
			if (instance == null)
			{
				instance = new ThreadDataHolder();
			}
			return instance;
		}

		public object this[string key]
		{
			get { return this.values[key]; }
			set { this.values[key] = value; }
		}
	}

	public interface IMultipleValueDataHandler
	{
	}

	public abstract class AbstractDataHandler
	{
		public abstract Type DataType { get; }

		public abstract object CreateNew(bool array);

		protected abstract bool CanConvertFrom(Type t);
	}
}

namespace LogicBase.Core.Data.DataTypes
{
	using System;

	// A literal value, or the name of the workflow variable that holds it.
	public class VariableOrValueDataType
	{
		public VariableOrValueDataType(Type dataType)
		{
			this.DataType = dataType;
		}

		public Type DataType { get; private set; }
		public object Value { get; set; }
		public string VariableName { get; set; }

		public object GetValue(IData data)
		{
			return string.IsNullOrEmpty(this.VariableName) ? this.Value : data[this.VariableName];
		}

		public bool IsFilledIn()
		{
			return !string.IsNullOrEmpty(this.VariableName) || (this.Value != null && !"".Equals(this.Value));
		}
	}
}

namespace LogicBase.Core.Data.TypeEditors
{
	using System;
	using System.Drawing.Design;

	// The type of the workflow variable that a property names: a Type, or the name of the property holding it.
	[AttributeUsage(AttributeTargets.Property)]
	public class VariableTypeAttribute : Attribute
	{
		public VariableTypeAttribute(Type type, bool isArray, bool allowsNew)
		{
			this.Type = type;
			this.IsArray = isArray;
			this.AllowsNew = allowsNew;
		}

		public VariableTypeAttribute(string typePropertyName, bool isArray, bool allowsNew)
		{
			this.TypePropertyName = typePropertyName;
			this.IsArray = isArray;
			this.AllowsNew = allowsNew;
		}

		public Type Type { get; private set; }
		public string TypePropertyName { get; private set; }
		public bool IsArray { get; private set; }
		public bool AllowsNew { get; private set; }
	}

	public class VariableTypeEditor : UITypeEditor
	{
	}
}

namespace LogicBase.Core.Utilities.DynamicType
{
	using System.ComponentModel;

	public class ComplexTypeListTypeConverter : TypeConverter
	{
	}
}
