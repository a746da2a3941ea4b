// Stand-in for Symantec Workflow's LogicBase framework: the process component base and its validation,
// written from GetUser's calls only. It is not the real LogicBase.
namespace LogicBase.Core
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	using LogicBase.Core.Data;
	using LogicBase.Core.IO;

	public enum BreakLevel
	{
		Design,
		Error
	}

	public class InvalidReason
	{
		public InvalidReason(object source, string message, string propertyName)
			: this(source, message, BreakLevel.Error, propertyName)
		{
		}

		public InvalidReason(object source, string message, BreakLevel level, string propertyName)
		{
			this.Source = source;
			this.Message = message;
			this.Level = level;
			this.PropertyName = propertyName;
		}

		public object Source { get; private set; }
		public string Message { get; private set; }
		public BreakLevel Level { get; private set; }
		public string PropertyName { get; private set; }

		public override string ToString()
		{
			return this.Level + ": " + this.Message;
		}
	}

	public class InvalidReasonsList
	{
		private readonly List<InvalidReason> reasons = new List<InvalidReason>();

		public void Add(InvalidReason reason)
		{
			this.reasons.Add(reason);
		}

		public InvalidReason[] GetInvalidReasons()
		{
			return this.reasons.ToArray();
		}
	}

	// A rule on a component's property: gives the reason's message when the value breaks it, else null.
	[AttributeUsage(AttributeTargets.Property)]
	public abstract class ValidationRuleAttribute : Attribute
	{
		public abstract string Check(string propertyName, object value);
	}

	public class VariableOrValueNotEmptyRuleAttribute : ValidationRuleAttribute
	{
		public override string Check(string propertyName, object value)
		{
			Data.DataTypes.VariableOrValueDataType variableOrValue = value as Data.DataTypes.VariableOrValueDataType;
			return variableOrValue != null && variableOrValue.IsFilledIn() ? null : "'" + propertyName + "' must be filled in";
		}
	}

	public class NullValueRuleAttribute : ValidationRuleAttribute
	{
		public override string Check(string propertyName, object value)
		{
			return value != null ? null : "'" + propertyName + "' must be set";
		}
	}

	public class StringNotEmptyRuleAttribute : ValidationRuleAttribute
	{
		public override string Check(string propertyName, object value)
		{
			return !string.IsNullOrEmpty(value as string) ? null : "'" + propertyName + "' must not be empty";
		}
	}

	public enum TransactionParticipation
	{
		// Always its own connection, with no transaction.
		CreateNew,
		// Only inside the host's transaction.
		Mandatory,
		// The host's transaction when there is one, else one of its own.
		Required
	}

	public static class Constants
	{
		public const string CONNECTION_PREFIX = "LogicBase.Connection:";
		public const string TRANSACTION_PREFIX = "LogicBase.Transaction:";
	}

	public interface ISinglePathDataAdded
	{
		DataDefinition[] GetAddedData();
	}

	public abstract class AbstractSinglePathProcessComponent
	{
		private InvalidReason[] invalidReasons = new InvalidReason[0];

		public AbstractSinglePathProcessComponent()
		{
			this.IsErrorEnabled = true;
		}

		// The host's log switches.
		public bool IsDebugEnabled { get; set; }
		public bool IsErrorEnabled { get; set; }

		// The reasons found by the last IsValid(true), for the host to show.
		public InvalidReason[] InvalidReasons
		{
			get { return this.invalidReasons; }
		}

		// Applies the rule attributes on the properties and RunValidation; true when no reason blocks running.
		public bool IsValid(bool keepReasons)
		{
			List<InvalidReason> reasons = new List<InvalidReason>();
			foreach (PropertyInfo property in this.GetType().GetProperties())
			{
				foreach (ValidationRuleAttribute rule in property.GetCustomAttributes(typeof(ValidationRuleAttribute), true))
				{
					string message = rule.Check(property.Name, property.GetValue(this, null));
					if (message != null)
					{
						reasons.Add(new InvalidReason(this, message, property.Name));
					}
				}
			}
			reasons.AddRange(this.RunValidation());
			if (keepReasons)
			{
				this.invalidReasons = reasons.ToArray();
			}
			return !reasons.Exists(reason => reason.Level != BreakLevel.Design);
		}

		protected virtual InvalidReason[] RunValidation()
		{
			return new InvalidReason[0];
		}

		public virtual void WriteToStream(ObjectWriteStream stream)
		{
		}

		public virtual void ReadFromStream(ObjectReadStream stream)
		{
		}

		public abstract void Run(IData data);

		public void LogDebug(IData data, string text)
		{
			Console.Error.WriteLine("DEBUG " + this.GetType().Name + ": " + text);
		}

		public void LogError(IData data, Exception e)
		{
			Console.Error.WriteLine("ERROR " + this.GetType().Name + ": " + e);
		}

		public void LogError(IData data, Exception e, string text)
		{
			Console.Error.WriteLine("ERROR " + this.GetType().Name + ": " + text + ": " + e);
		}
	}
}
