// Stand-in for Symantec Workflow's LogicBase framework: the designer's attributes and the types they name,
// written from GetUser's calls only. They hold their arguments and nothing more. It is not the real LogicBase.
namespace LogicBase.Framework
{
	using System;

	public enum WebParamUsageType
	{
		PassValue,
		PassReference,
		Null
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class VirtuosoComponentDescriptionAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CustomEqualsAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CustomToStringAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class IncludeInEqualsAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class IncludeInToStringAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ReturnedColumnAttribute : Attribute
	{
		public ReturnedColumnAttribute(int columnOrder)
		{
			this.ColumnOrder = columnOrder;
		}

		public int ColumnOrder { get; private set; }
	}
}

namespace LogicBase.Core.Generators.SQL.DriverInfos
{
	using System;

	public class SQLDriverInfo
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DatabaseDriverDeploymentAttribute : Attribute
	{
		public DatabaseDriverDeploymentAttribute(Type driverInfo)
		{
			this.DriverInfo = driverInfo;
		}

		public Type DriverInfo { get; private set; }
	}
}

namespace LogicBase.Core.Utilities.PropertySheets
{
	using System;

	public enum BoolConditionalHideType
	{
		HideIfSet,
		HideIfNotSet
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class BoolConditionalHideAttribute : Attribute
	{
		public BoolConditionalHideAttribute(string propertyName, BoolConditionalHideType hideType)
		{
			this.PropertyName = propertyName;
			this.HideType = hideType;
		}

		public string PropertyName { get; private set; }
		public BoolConditionalHideType HideType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class HideIfValueIsAttribute : Attribute
	{
		public HideIfValueIsAttribute(string propertyName, object value)
		{
			this.PropertyName = propertyName;
			this.Value = value;
		}

		public string PropertyName { get; private set; }
		public object Value { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PropertyPageJoinAttribute : Attribute
	{
		public PropertyPageJoinAttribute(string pageName, string[] categories)
		{
			this.PageName = pageName;
			this.Categories = categories;
		}

		public string PageName { get; private set; }
		public string[] Categories { get; private set; }
	}
}

namespace LogicBase.Core.PropertySheets
{
	using System;

	public class RadioButtonGroup
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(Type editorType)
		{
			this.EditorType = editorType;
		}

		public Type EditorType { get; private set; }
	}
}
