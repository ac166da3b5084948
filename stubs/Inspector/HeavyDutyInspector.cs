// Stand-in for the Heavy-Duty Inspector editor plug-in (HeavyDutyInspector): its attributes only mark fields for the
// Unity editor, so they are plain attribute classes here; Keyword is its serialized string key base class.
using System;

namespace HeavyDutyInspector
{
	public enum CommentType
	{
		None,
		Info,
		Warning,
		Error
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class CommentAttribute : Attribute
	{
		public string comment;
		public CommentType messageType;
		public int order;

		public CommentAttribute(string comment, CommentType messageType = CommentType.Info, int order = 0)
		{
			this.comment = comment;
			this.messageType = messageType;
			this.order = order;
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HideConditionalAttribute : Attribute
	{
		public string conditionField;
		public int[] values;

		public HideConditionalAttribute(string conditionField, params int[] values)
		{
			this.conditionField = conditionField;
			this.values = values;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public class ReorderableListAttribute : Attribute
	{
		public bool editable;

		public ReorderableListAttribute(bool editable = true)
		{
			this.editable = editable;
		}
	}

	[Serializable]
	public class Keyword
	{
		public string _key;

		public Keyword()
		{
		}

		public Keyword(string key)
		{
			_key = key;
		}
	}
}
