using System;
using UnityEngine;

// A string key chosen from a fixed list in the inspector; subclasses (CharacterSetKey) convert to and from string.
[Serializable]
public class Keyword
{
	[SerializeField] protected string _key;

	public Keyword()
	{
	}

	public Keyword(string key)
	{
		_key = key;
	}
}
