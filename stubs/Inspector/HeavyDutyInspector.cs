// Stand-in for the Heavy-Duty Inspector editor plug-in (HeavyDutyInspector): its attributes only mark fields for the
// Unity editor, so they are plain attribute classes here; Keyword is its serialized string key base class.
using System;

namespace HeavyDutyInspector
{
	public enum CommentType
	{
		None
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class CommentAttribute : Attribute
	{
		public CommentAttribute(string comment, CommentType messageType = CommentType.None, int order = 0)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HideConditionalAttribute : Attribute
	{
		public HideConditionalAttribute(string conditionField, params int[] values)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public class ReorderableListAttribute : Attribute
	{
		public ReorderableListAttribute(bool editable = true)
		{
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
